/*
 * Asks the game manager's current level whether the given cell positions can be placed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class CommonUtils {
	public static bool CanPlaceBlock (List<PositionInfo> newList) {
		Level currentLevel = MyGameManager.Instance.GetCurrentLevel();
		return currentLevel.CanPlaceAt(newList);
	}
}
