/*
 * Turns on the speaker icon and sets its sprite to the image whose id is args[0], at runtime and
 * at load alike; with no icon object it does nothing and args are not parsed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ScriptEngine.Structures;

namespace ScriptEngine.Command
{
	public sealed class ShowSpeakerIcon : Base, ICommand
	{
		public IEnumerator Process(string[] args, CommandParameter param, CommandResult result)
		{
			if (param.presentation.speakerIcon == null) {
				yield break;
			}

			int icon_id = int.Parse (args [0]);
			GameObject speaker_icon = param.presentation.speakerIcon;
			// The object is activated before the sprite change, so an icon hidden earlier becomes
			// visible.
			speaker_icon.SetActive (true);
			Image image = speaker_icon.GetComponent<Image> ();
			image.sprite = Parameter.GetImageById (icon_id);
			yield break;
		}

		public void ProcessAtLoad(string[] args, CommandParameter param, CommandResult result)
		{
			if (param.presentation.speakerIcon == null) {
				return;
			}

			int icon_id = int.Parse (args [0]);
			GameObject speaker_icon = param.presentation.speakerIcon;
			speaker_icon.SetActive (true);
			Image image = speaker_icon.GetComponent<Image> ();
			image.sprite = Parameter.GetImageById (icon_id);
		}
	}
}
