/*
 * Holds the grid and blocks of one puzzle level and applies the player's mirror-copy moves. The
 * grid is stored as columns indexed [x][y], where -1 is an empty cell still to fill, -2 a cell
 * that takes nothing, and other values belong to blocks. Init builds this from a LevelConfig.
 * CopyBlocks reflects a block across one edge and, when every new cell is empty, grows the block,
 * writes the grid and pushes a CopyAction onto an undo history indexed by CurrentActionIndex.
 * BackOneStep reverses the latest action, and drawing is handed to GameDrawManager as queued
 * actions.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Working state of a level: grid size, the [x][y] grid of cell values and the blocks keyed by
/// block index.
/// </summary>
public class LevelData
{
    public int levelHorizontalNum;
    public int levelVerticalNum;
    /// <summary>
    /// 地图数据
    /// </summary>
    public int[][] LevelGridInfo;
    /// <summary>
    /// Keyed by block index, which is the config cell value minus 16; cleared and rebuilt by
    /// Level.Init.
    /// </summary>
    public Dictionary<int, ColoredBlock> AllBlocks = new Dictionary<int, ColoredBlock>();

}

/// <summary>
/// Owns one LevelData plus an undo history; MyGameManager keeps one instance per level id and calls
/// StartLevel or ReStartLevel on it.
/// </summary>
public class Level
{
    /// <summary>
    /// Set once a hint has been shown; StartLevel clears it but ReStartLevel keeps it, so it
    /// survives restarts of the same level.
    /// </summary>
    private bool isShowTips;

    /// <summary>
    /// Record of one copy move: the block, the direction, a pivot on the block's edge, the cells
    /// added, a snapshot of the cells before the move, and the blocks that became stuck right after
    /// it.
    /// </summary>
    public class CopyAction
    {
        public int blockIndex;
        public CopyDirection dir;
        /// <summary>
        /// Pivot coordinates: for Up and Down, the first cell's x with the top or bottom row; for
        /// Left and Right, the left or right column with the first cell's y.
        /// </summary>
        public int RotateRootX;
        public int RotateRootY;
        public List<PositionInfo> AddChildBlockList;
        public List<PositionInfo> OldChildBlockList;
        public List<int> NoMoveBlockList;

    }

    //开始时间
    float startTime;

    public float StartTime
    {
        get { return startTime; }
    }

    float finishTime;
    /// <summary>
    /// 总步数
    /// </summary>
    public int CurrentActionIndex;
    /// <summary>
    /// Counts restarts since StartLevel; ReStartLevel increments it after reinitialising.
    /// </summary>
    public int CurrentRestartCount;

    /// <summary>
    /// 步骤缓存记录
    /// </summary>
    List<CopyAction> copyActionList = new List<CopyAction>();

    /// <summary>
    /// Single reused record, overwritten by every failed copy and returned by GetLastFailAction.
    /// </summary>
    CopyAction LastFailCopy = new CopyAction();

    /// <summary>
    /// Raw copy of the config cell values in config order, refilled by Init.
    /// </summary>
    public List<int> AllGridInfoInConfig = new List<int>();

    //对等数据
    LevelData data = new LevelData();

    public LevelData getData()
    {
        return data;
    }

    public void ReStartLevel(LevelConfig config)
    {
        Init(config);
        CurrentRestartCount++;
    }

    public void StartLevel(LevelConfig config)
    {
        // The hint flag is cleared only on a fresh start.
        isShowTips = false;
        Init(config);
        CurrentRestartCount = 0;
    }

    public void Init(LevelConfig config)
    {
        // Time, move history and the raw config copy are reset before the null check, so a null
        // config still leaves an empty history.
        startTime = Time.time;
        //清空数据
        CurrentActionIndex = 0;
        //清空操作记录索引
        copyActionList.Clear();
        AllGridInfoInConfig.Clear();
        //初始化整体数据
        if (data == null)
        {
            data = new LevelData();
        }
        // With a null config, the grid and blocks keep their previous contents and no draw actions
        // are queued.
        if (config == null)
        {
            Debug.LogError("关卡数据为空");
            return;
        }

        // levelMapping holds the grid size: x columns by y rows.
        data.levelHorizontalNum = (int)config.levelMapping.x;
        data.levelVerticalNum = (int)config.levelMapping.y;
        data.LevelGridInfo = new int[data.levelHorizontalNum][];
        for (int i = 0; i < data.levelHorizontalNum; i++)
        {
            data.LevelGridInfo[i] = new int[data.levelVerticalNum];
        }

        for (int i = 0; i < data.LevelGridInfo.Length; i++)
        {
            for (int j = 0; j < data.LevelGridInfo[i].Length; j++)
            {
                // Config cells are stored row by row: with 4 columns, cell (1,2) is read from
                // index 2*4+1 = 9.
                int info = config.AllGridInfo[j * data.levelHorizontalNum + i];
                // Values above 15 are block cells and are kept as they are, -2 is kept, and every
                // other value becomes -1, an empty cell to fill.
                if (info > 15)
                {
                    data.LevelGridInfo[i][j] = info;
                }
                else if (info == -2)
                {
                    data.LevelGridInfo[i][j] = -2;
                }
                else
                {
                    data.LevelGridInfo[i][j] = -1;
                }
            }
        }

        // Blocks are rebuilt from scratch: each config value v of 16 or more adds its cell to
        // block v-16, and the block is created the first time that index is seen.
        data.AllBlocks.Clear();
        for (int i = 0; i < config.AllGridInfo.Length; i++)
        {
            if (config.AllGridInfo[i] >= 16)
            {
                // The 0.01 margin keeps a width stored slightly under an integer, such as 3.9999,
                // from truncating to one less.
                int x = (int) (config.levelMapping.x + 0.01f);
                int index = config.AllGridInfo[i] - 16;
                if (!data.AllBlocks.ContainsKey(index))
                {
                    data.AllBlocks[index] = new ColoredBlock();
                }

                var block = data.AllBlocks[index];
                block.Init(index);
                PositionInfo child;
                child = new PositionInfo();
                // Flat index back to coordinates: with 4 columns, i = 9 gives x = 1, y = 2.
                child.x = i % x;
                child.y = i / x;
                var childList = new List<PositionInfo>();
                childList.Add(child);
                block.Grow(childList);
            }

            AllGridInfoInConfig.Add(config.AllGridInfo[i]);
        }
        // Background then blocks are queued for drawing once the data is ready.
        MonoSingleton<GameDrawManager>.Instance.AddDrawAction(GameDrawManager.DrawActionType.SetBackGround);
        MonoSingleton<GameDrawManager>.Instance.AddDrawAction(GameDrawManager.DrawActionType.InitBlock);
    }

    public bool IsFull()
    {
        // Becomes false once any -1 cell is found; -2 cells and block cells both count as filled.
        bool result = true;
        for (int i = 0; i < data.LevelGridInfo.Length; i++)
        {
            for (int j = 0; j < data.LevelGridInfo[i].Length; j++)
            {
                int info = data.LevelGridInfo[i][j];
                if (info == -1)
                {
                    result = false;
                    break;
                }
            }
        }
        return result;
    }

    public bool CanPlaceAt(List<PositionInfo> newChilds)
    {
        // Every target must lie inside the grid and hold -1; an empty list passes.
        bool result = true;
        for (int i = 0; i < newChilds.Count; i++)
        {
            int index1 = newChilds[i].x;
            int index2 = newChilds[i].y;
            if (index1 >= data.LevelGridInfo.Length || index1 < 0)
            {
                result = false;
                break;
            }
            // Row bounds use column 0's length, since Init builds every column with the same
            // height.
            if (index2 >= data.LevelGridInfo[0].Length || index2 < 0)
            {
                result = false;
                break;
            }
            if (data.LevelGridInfo[index1][index2] != -1)
            {
                result = false;
                break;
            }
        }
        return result;
    }

    public ColoredBlock GetColoredBlockByIndex(int index)
    {
        if (data.AllBlocks.ContainsKey(index))
        {
            return data.AllBlocks[index];
        }
        return null;
    }

    public int GetColoredBlockCount()
    {
        // Fixed at 8, so the stuck and undo scans only look at block indexes 0 through 7.
        return 8;
    }

    public List<int> GetColoredBlockIndexes()
    {
        List<int> result = new List<int>();
        foreach (int key in data.AllBlocks.Keys)
        {
            result.Add(key);
        }

        return result;
    }

    public void PlaceAt(List<PositionInfo> newChilds, int colorIndex)
    {
        for (int i = 0; i < newChilds.Count; i++)
        {
            int index1 = newChilds[i].x;
            int index2 = newChilds[i].y;
            if (index1 >= data.LevelGridInfo.Length)
            {
                Debug.LogError("out of bounds");
                continue;
            }
            if (index2 >= data.LevelGridInfo[0].Length)
            {
                Debug.LogError("out of bounds");
                continue;
            }

            // Writes the block index into each listed cell; coordinates past the upper edges are
            // logged and skipped.
            data.LevelGridInfo[index1][index2] = colorIndex;
        }
    }

    /// <summary>
    /// 清除地图数据
    /// </summary>
    /// <param name="Childs"></param>
    public void RemoveAt(List<PositionInfo> Childs)
    {
        for (int i = 0; i < Childs.Count; i++)
        {
            int index1 = Childs[i].x;
            int index2 = Childs[i].y;
            if (index1 >= data.LevelGridInfo.Length)
            {
                Debug.LogError("out of bounds");
                continue;
            }
            if (index2 >= data.LevelGridInfo[0].Length)
            {
                Debug.LogError("out of bounds");
                continue;
            }

            // Puts each listed cell back to -1, empty.
            data.LevelGridInfo[index1][index2] = -1;
        }
    }

    /// <summary>
    /// 关卡死局判断，无步可走时返回true
    /// </summary>
    /// <returns></returns>
    public bool IsNoMove()
    {
        bool result = true;
        for (int i = 0; i < GetColoredBlockCount(); i++)
        {
            var coloredBlock = GetColoredBlockByIndex(i);
            if (null == coloredBlock)
            {
                continue;
            }

            // A block already marked not copyable is skipped. Moves only fill cells, so a block
            // that cannot copy stays that way until an undo frees cells and BackOneStep re-marks
            // it.
            if (!coloredBlock.IsCopyable)
            {
                continue;
            }

            if (CanCopyBlock(coloredBlock))
            {
                result = false;
            }
            else
            {
                // Side effect: the block that cannot copy in any direction is flagged, so later
                // scans skip it.
                coloredBlock.IsCopyable = false;
            }
        }

        return result;
    }

    /// <summary>
    /// Same scan as IsNoMove, but returns the indexes of blocks that became stuck during this call;
    /// blocks flagged earlier are not listed again.
    /// </summary>
    public List<int> GetNomoveList()
    {
        List<int> result = new List<int>();
        for (int i = 0; i < GetColoredBlockCount(); i++)
        {
            var coloredBlock = GetColoredBlockByIndex(i);
            if (null == coloredBlock)
            {
                continue;
            }

            if (!coloredBlock.IsCopyable)
            {
                continue;
            }

            if (CanCopyBlock(coloredBlock))
            {
                continue;
            }
            else
            {
                result.Add(i);
                coloredBlock.IsCopyable = false;
            }
        }
        return result;
    }

    public int GetHorizontalNum()
    {
        return data.levelHorizontalNum;
    }

    public int GetVerticalNum()
    {
        return data.levelVerticalNum;
    }

    /// <summary>
    /// Mirrors the clicked block across its edge in the chosen direction; a block flagged as not
    /// copyable is ignored.
    /// </summary>
    public void CopyBlocks(CopyDirection dir, ColoredBlock clickedBlock)
    {
        if (!clickedBlock.IsCopyable)
        {
            return;
        }

        List<PositionInfo> newChilds = new List<PositionInfo>();

        int root_x = -1, root_y = -1;
        if (dir == CopyDirection.Up)
        {
            int max_y = 0;
            var oldChilds = clickedBlock.childBlockPositions;
            for (int i = 0; i < oldChilds.Count; i++)
            {
                if (max_y < oldChilds[i].y)
                {
                    max_y = oldChilds[i].y;
                }
            }
            int index = max_y + 1;

            root_x = oldChilds[0].x;
            root_y = max_y;

            for (int i = 0; i < oldChilds.Count; i++)
            {
                PositionInfo newBlock;
                newBlock = new PositionInfo();
                newBlock.x = oldChilds[i].x;
                // Reflects across the line above the top row, where y becomes 2*max_y+1-y: with
                // max_y 3, cells at y 3 and 2 land on 4 and 5.
                newBlock.y = (oldChilds[i].y - index) * -1 + max_y;
                newChilds.Add(newBlock);
            }
        }
        else if (dir == CopyDirection.Down)
        {
            int min_y = 1000;
            var oldChilds = clickedBlock.childBlockPositions;
            for (int i = 0; i < oldChilds.Count; i++)
            {
                if (min_y > oldChilds[i].y)
                {
                    min_y = oldChilds[i].y;
                }
            }

            root_x = oldChilds[0].x;
            root_y = min_y;

            int index = min_y - 1;
            for (int i = 0; i < oldChilds.Count; i++)
            {
                PositionInfo newBlock;
                newBlock = new PositionInfo();
                newBlock.x = oldChilds[i].x;
                // Reflects below the bottom row, where y becomes 2*min_y-1-y: with min_y 2, cells
                // at y 2 and 3 land on 1 and 0.
                newBlock.y = (oldChilds[i].y - index) * -1 + min_y;
                newChilds.Add(newBlock);
            }
        }
        else if (dir == CopyDirection.Left)
        {
            int min_x = 1000;
            var oldChilds = clickedBlock.childBlockPositions;
            for (int i = 0; i < oldChilds.Count; i++)
            {
                if (min_x > oldChilds[i].x)
                {
                    min_x = oldChilds[i].x;
                }
            }
            int index = min_x - 1;

            root_x = min_x;
            root_y = oldChilds[0].y;

            for (int i = 0; i < oldChilds.Count; i++)
            {
                PositionInfo newBlock;
                newBlock = new PositionInfo();
                // x becomes 2*min_x-1-x; with min_x 0, the copy would start at x -1, which
                // CanPlaceAt rejects.
                newBlock.x = (oldChilds[i].x - index) * -1 + min_x;
                newBlock.y = oldChilds[i].y;
                newChilds.Add(newBlock);
            }
        }
        else if (dir == CopyDirection.Right)
        {
            int max_x = 0;
            var oldChilds = clickedBlock.childBlockPositions;
            for (int i = 0; i < oldChilds.Count; i++)
            {
                if (max_x < oldChilds[i].x)
                {
                    max_x = oldChilds[i].x;
                }
            }
            int index = max_x + 1;

            root_x = max_x;
            root_y = oldChilds[0].y;

            for (int i = 0; i < oldChilds.Count; i++)
            {
                PositionInfo newBlock;
                newBlock = new PositionInfo();
                // x becomes 2*max_x+1-x; cells at x 4 and 5 with max_x 5 land on 7 and 6.
                newBlock.x = (oldChilds[i].x - index) * -1 + max_x;
                newBlock.y = oldChilds[i].y;
                newChilds.Add(newBlock);
            }
        }

        // The move applies only if every mirrored cell is an empty cell inside the grid; otherwise
        // only LastFailCopy changes.
        if (CanPlaceAt(newChilds))
        {
            CopyAction passInfo = new CopyAction();
            passInfo.blockIndex = clickedBlock.blockIndex;

            passInfo.AddChildBlockList = newChilds;
            passInfo.dir = dir;
            passInfo.RotateRootX = root_x;
            passInfo.RotateRootY = root_y;
            // Snapshot of the cells before Grow, built from new PositionInfo values.
            passInfo.OldChildBlockList = new List<PositionInfo>();

            for (int i = 0; i < clickedBlock.childBlockPositions.Count; i++)
            {
                PositionInfo oldPos;
                oldPos = new PositionInfo();
                oldPos.x = clickedBlock.childBlockPositions[i].x;
                oldPos.y = clickedBlock.childBlockPositions[i].y;
                passInfo.OldChildBlockList.Add(oldPos);
            }

            // Drops redo entries: after two undos from five moves (index 3), the 4th and 5th
            // entries are removed before this move becomes the 4th.
            copyActionList.RemoveRange(CurrentActionIndex, copyActionList.Count - CurrentActionIndex);

            clickedBlock.Grow(newChilds);


            copyActionList.Add(passInfo);
            CurrentActionIndex++;

            // 拷贝可以进行
            PlaceAt(newChilds, clickedBlock.blockIndex);

            // Stores which blocks became stuck because of this move, on the action just added to
            // the history.
            passInfo.NoMoveBlockList = GetNomoveList();

            MonoSingleton<GameDrawManager>.Instance.AddDrawAction(GameDrawManager.DrawActionType.AddBlock);
        }
        else
        {
            LastFailCopy.blockIndex = clickedBlock.blockIndex;
            LastFailCopy.AddChildBlockList = newChilds;
            LastFailCopy.dir = dir;
            LastFailCopy.RotateRootX = root_x;
            LastFailCopy.RotateRootY = root_y;
            LastFailCopy.OldChildBlockList = new List<PositionInfo>();
            for (int i = 0; i < clickedBlock.childBlockPositions.Count; i++)
            {
                PositionInfo oldPos;
                oldPos = new PositionInfo();
                oldPos.x = clickedBlock.childBlockPositions[i].x;
                oldPos.y = clickedBlock.childBlockPositions[i].y;
                LastFailCopy.OldChildBlockList.Add(oldPos);
            }
            // 拷贝失败
            MonoSingleton<GameDrawManager>.Instance.AddDrawAction(GameDrawManager.DrawActionType.AddFail);
        }
    }

    public bool CanBackStep()
    {
        if (CurrentActionIndex > 0)
        {
            return true;
        }
        return false;
    }

    public void BackOneStep()
    {
        if (CurrentActionIndex > 0)
        {
            // Undoes the action just before CurrentActionIndex; the entry stays in the list until
            // a later successful move's RemoveRange discards it.
            var action = copyActionList[CurrentActionIndex - 1];

            var block = GetColoredBlockByIndex(action.blockIndex);
            block.Lose(action.AddChildBlockList);

            // The Undo draw action is queued while CurrentActionIndex and the grid still show the
            // undone move.
            MonoSingleton<GameDrawManager>.Instance.AddDrawAction(GameDrawManager.DrawActionType.Undo);

            RemoveAt(action.AddChildBlockList);

            CurrentActionIndex--;
            if (CurrentActionIndex < 0)
            {
                CurrentActionIndex = 0;
            }

            // Freed cells can unblock blocks, so each block 0 to 7 that can now copy is re-marked
            // copyable; no flag is cleared here.
            for (int i = 0; i < GetColoredBlockCount(); i++)
            {
                var coloredBlock = GetColoredBlockByIndex(i);
                if (null == coloredBlock)
                {
                    continue;
                }

                if (CanCopyBlock(coloredBlock))
                {
                    coloredBlock.IsCopyable = true;
                }
            }
        }
    }

    /// <summary>
    /// Builds the same mirrored cells as CopyBlocks but only tests them with CanPlaceAt; grid,
    /// block, history and IsCopyable are left unchanged.
    /// </summary>
    public bool CanCopyBlockAtDir(CopyDirection dir, ColoredBlock copyBlock)
    {
        List<PositionInfo> newChilds = new List<PositionInfo>();

        int root_x = -1, root_y = -1;
        if (dir == CopyDirection.Up)
        {
            int max_y = 0;
            var oldChilds = copyBlock.childBlockPositions;
            for (int i = 0; i < oldChilds.Count; i++)
            {
                if (max_y < oldChilds[i].y)
                {
                    max_y = oldChilds[i].y;
                }
            }

            int index = max_y + 1;

            root_x = oldChilds[0].x;
            root_y = max_y;

            for (int i = 0; i < oldChilds.Count; i++)
            {
                PositionInfo newBlock;
                newBlock = new PositionInfo();
                newBlock.x = oldChilds[i].x;
                newBlock.y = (oldChilds[i].y - index) * -1 + max_y;
                newChilds.Add(newBlock);
            }
        }
        else if (dir == CopyDirection.Down)
        {
            int min_y = 1000;
            var oldChilds = copyBlock.childBlockPositions;
            for (int i = 0; i < oldChilds.Count; i++)
            {
                if (min_y > oldChilds[i].y)
                {
                    min_y = oldChilds[i].y;
                }
            }

            root_x = oldChilds[0].x;
            root_y = min_y;

            int index = min_y - 1;
            for (int i = 0; i < oldChilds.Count; i++)
            {
                PositionInfo newBlock;
                newBlock = new PositionInfo();
                newBlock.x = oldChilds[i].x;
                newBlock.y = (oldChilds[i].y - index) * -1 + min_y;
                newChilds.Add(newBlock);
            }
        }
        else if (dir == CopyDirection.Left)
        {
            int min_x = 1000;
            var oldChilds = copyBlock.childBlockPositions;
            for (int i = 0; i < oldChilds.Count; i++)
            {
                if (min_x > oldChilds[i].x)
                {
                    min_x = oldChilds[i].x;
                }
            }

            int index = min_x - 1;

            root_x = min_x;
            root_y = oldChilds[0].y;

            for (int i = 0; i < oldChilds.Count; i++)
            {
                PositionInfo newBlock;
                newBlock = new PositionInfo();
                newBlock.x = (oldChilds[i].x - index) * -1 + min_x;
                newBlock.y = oldChilds[i].y;
                newChilds.Add(newBlock);
            }
        }
        else if (dir == CopyDirection.Right)
        {
            int max_x = 0;
            var oldChilds = copyBlock.childBlockPositions;
            for (int i = 0; i < oldChilds.Count; i++)
            {
                if (max_x < oldChilds[i].x)
                {
                    max_x = oldChilds[i].x;
                }
            }

            int index = max_x + 1;

            root_x = max_x;
            root_y = oldChilds[0].y;

            for (int i = 0; i < oldChilds.Count; i++)
            {
                PositionInfo newBlock;
                newBlock = new PositionInfo();
                newBlock.x = (oldChilds[i].x - index) * -1 + max_x;
                newBlock.y = oldChilds[i].y;
                newChilds.Add(newBlock);
            }
        }

        //检测是否可以拷贝
        if (CanPlaceAt(newChilds))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 检测该方块是否可以被拷贝
    /// </summary>
    /// <param name="copyBlock"></param>
    /// <returns></returns>
    public bool CanCopyBlock(ColoredBlock copyBlock)
    {
        bool result = false;

        // Tries direction values 1 to 4 and stops at the first that fits.
        for (int i = 1; i <= 4; i++)
        {
            if (CanCopyBlockAtDir((CopyDirection)i, copyBlock))
            {
                result = true;
                break;
            }
        }

        return result;
    }

    public CopyAction GetLatestCopyAction()
    {
        // Returns the latest applied action, or null before any move or after every move has been
        // undone.
        if (copyActionList.Count >= CurrentActionIndex && CurrentActionIndex > 0)
        {
            return copyActionList[CurrentActionIndex - 1];
        }
        else
        {
            return null;
        }
    }
    /// <summary>
    /// index is 1-based: 1 gives the first move, while 0, negative values or values past the list
    /// length give null.
    /// </summary>
    public CopyAction GetCopyAction(int index)
    {
        if (copyActionList.Count>=index && index>0)
        {
            return copyActionList[index-1];
        }
        else
        {
            return null;
        }
    }

    public void SetShowTips(bool isShow)
    {
        isShowTips = isShow;
    }

    public bool IsShowTips()
    {
        return isShowTips;
    }

    /// <summary>
    /// Returns the shared record of the most recent failed copy; before any failure its fields hold
    /// default values.
    /// </summary>
    public CopyAction GetLastFailAction()
    {
        return LastFailCopy;
    }
}
