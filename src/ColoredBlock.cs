/*
 * Tracks one colored block: its color, index and the grid cells it covers, which Grow appends to
 * and Lose removes from by x and y match.
 */
using UnityEngine;
using System.Collections.Generic;

public class ColoredBlock
{
	public Color blockColor;
	
	public bool IsCopyable = true;
	
	public List<PositionInfo> childBlockPositions = new List<PositionInfo>();

	public int blockIndex;
	
	public ColoredBlock(){

	}
	
	public void Init(int blockIndex)
	{
		this.blockIndex = blockIndex;
	}
	
	public void Grow(List<PositionInfo> moreChild)
	{
		childBlockPositions.AddRange(moreChild);
	}

	public void Lose(List<PositionInfo> loseChild)
	{
		// Iterates backwards so RemoveAt never shifts entries still to be checked.
		for (var i = childBlockPositions.Count - 1; i >= 0; i--)
		{
			for (var j = 0; j < loseChild.Count; j++)
			{
				if ((childBlockPositions[i].x == loseChild[j].x) && (childBlockPositions[i].y == loseChild[j].y))
				{
					childBlockPositions.RemoveAt(i);
					break;
				}
			}
		}
	}
}
