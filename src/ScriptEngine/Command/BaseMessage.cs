/*
 * Empty abstract base for message commands that adds nothing to Base.
 */
using UnityEngine;
using UnityEngine.UI;
using ScriptEngine.Structures;

namespace ScriptEngine.Command
{
	public abstract class BaseMessage : Base
	{
		protected BaseMessage()
		{
		}
	}
}
