/*
 * Empties the message and speaker text and destroys every child object under the message. Before
 * that, it appends the old message text to the backlog log when a backlog display is assigned.
 * Process and ProcessAtLoad do the same work, and Process runs to the end without yielding a
 * value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ScriptEngine.Structures;
using UnityEngine;
using UnityEngine.UI;

namespace ScriptEngine.Command
{
    public sealed class ClearMessage : Base, ICommand
    {
        public IEnumerator Process(string[] args, CommandParameter param, CommandResult result)
        {
            // Without a message object there is nothing to clear or record, so the backlog and the
            // speaker are left untouched.
            if( param.presentation.message == null )
                yield break;

            // The log entry is read before the text is emptied below; swapping the two steps would
            // record an empty string.
            if( param.presentation.messageBacklog != null )
                param.backlogInfo.log.Add(param.presentation.message.GetComponent<Text>().text);

            param.presentation.message.GetComponent<Text>().text = string.Empty;
            if( param.presentation.speaker != null )
                param.presentation.speaker.GetComponent<Text>().text = string.Empty;

            // Unity's Destroy defers removal to the end of the frame, so calling it while walking
            // the children does not change the set being iterated.
            foreach( Transform child in param.presentation.message.transform ){
                UnityEngine.Object.Destroy(child.gameObject);
            }
        }

        public void ProcessAtLoad(string[] args, CommandParameter param, CommandResult result)
        {
            if( param.presentation.message == null )
                return;

            if( param.presentation.messageBacklog != null )
                param.backlogInfo.log.Add(param.presentation.message.GetComponent<Text>().text);
            param.presentation.message.GetComponent<Text>().text = string.Empty;
            if( param.presentation.speaker != null )
                param.presentation.speaker.GetComponent<Text>().text = string.Empty;

            foreach( Transform child in param.presentation.message.transform ){
                UnityEngine.Object.Destroy(child.gameObject);
            }
        }
    }
}
