// Stand-in for the game's DialogueHandler: records the lines an NPC says over its head.
using System.Collections.Generic;
using UnityEngine;

namespace Il2CppScheduleOne.Dialogue
{
    public partial class DialogueHandler
    {
        public List<string> WorldspaceLines = new();

        // Game time until which the last line stays shown.
        public float WorldspaceLineUntil;

        public void ShowWorldspaceDialogue(string text, float duration)
        {
            WorldspaceLines.Add(text);
            WorldspaceLineUntil = Time.time + duration;
        }
    }
}
