// Stands in for the Unity engine: UnityEngine.Animator (records triggers, sends stand-in clip events).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Plays no animation: it records the triggers set, and, for triggers given a message with
    /// SendMessageOnTrigger, sends that message to its GameObject in the next frame's animation
    /// step, standing in for an animation clip's event; likewise for the messages given with
    /// SendMessageOnEnable each time it starts playing (enabled on an active object).
    /// </summary>
    public class Animator : Behaviour
    {
        [NonSerialized]
        private HashSet<string> _triggers = new HashSet<string>();
        [NonSerialized]
        private bool _playing;
        private Dictionary<string, List<string>> _messages = new Dictionary<string, List<string>>();
        private List<string> _enableMessages = new List<string>();

        public void SetTrigger(string name)
        {
            _triggers.Add(name);
            if (_messages.TryGetValue(name, out List<string> messages))
            {
                foreach (string message in messages)
                {
                    EngineHost.QueueAnimationEvent(this, message);
                }
            }
        }

        public void ResetTrigger(string name)
        {
            _triggers.Remove(name);
        }

        /// <summary>
        /// Stand-in hook: when trigger is set, the GameObject gets SendMessage(message) during the
        /// next frame (if the object is active and the Animator enabled then). Instantiate copies
        /// carry the hook over.
        /// </summary>
        public void SendMessageOnTrigger(string trigger, string message)
        {
            if (!_messages.TryGetValue(trigger, out List<string> messages))
            {
                _messages[trigger] = messages = new List<string>();
            }
            messages.Add(message);
        }

        /// <summary>
        /// Stand-in hook: each time the Animator starts playing (enabled on an active object),
        /// the GameObject gets SendMessage(message) during the next frame, standing in for an
        /// event of the default state's clip. Instantiate copies carry the hook over.
        /// </summary>
        public void SendMessageOnEnable(string message)
        {
            _enableMessages.Add(message);
        }

        /// <summary>
        /// Starts or stops playing as the object goes live or not.
        /// </summary>
        internal void Refresh(bool live)
        {
            bool playing = live && enabled && !_destroyed;
            if (playing && !_playing)
            {
                foreach (string message in _enableMessages)
                {
                    EngineHost.QueueAnimationEvent(this, message);
                }
            }
            _playing = playing;
        }
    }
}
