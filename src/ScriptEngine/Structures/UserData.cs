/*
 * Serializable save-slot record; resultIf starts as an empty list, so it is never null right after
 * construction.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace ScriptEngine.Structures {
	[Serializable]
	/// <summary>
	/// ユーザーデータ.
	/// </summary>
	public class UserData {

		/// <summary>
		/// 保存された日時.
		/// </summary>
		public DateTime saveDate;
		public string scenarioName;
		public string title;
		public string memo;
	  public int currentCmdNo;
	  public bool isLock;
	  public List<int> resultIf = new List<int>();

	}
}
