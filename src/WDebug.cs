/*
 * Serializable holder of debug flags and a game file index, with no logic.
 */
using UnityEngine;
using System;

[Serializable]
public class WDebug 
{
	public bool debugMode;
	public bool sceneSpecific;
	public bool newGame;
	public bool eraseProgress;
	public bool noMusic;
	public int gameFile;
}
