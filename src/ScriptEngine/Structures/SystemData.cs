/*
 * Serializable system settings record: text speeds, auto interval, four volume levels, skip mode,
 * a two-dimensional alreadyReadIds table, two flags and firstPlayVersion.
 */
using UnityEngine;
using System;

namespace ScriptEngine.Structures {
	[Serializable]
	/// <summary>
	/// システムデータ.
	/// </summary>
	public class SystemData {
		public int textSpeed;
		public int textSpeedAlready;
		public int autoInterval;
		public int levelBGM;
		public int levelSE;
		public int levelVoice;
		public int levelSystemSE;
		public int skipMode;
		public int[,] alreadyReadIds;
		public int flag1;
		public int flag2;
		public int firstPlayVersion;
	}
}
