// Test helper: starts the program as example/ does and drives it with the player's commands.
using System;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public static class Play
    {
        /// <summary>
        /// Boots the program at the menu and runs the given commands; returns what they printed.
        /// </summary>
        public static string Menu(params string[] commands)
        {
            Host.Boot();
            return Do(commands);
        }

        /// <summary>
        /// Boots, picks the level through the menu and lets it start.
        /// </summary>
        public static string Level(int index, params string[] commands)
        {
            Host.Boot();
            return Do(new[] { "click MainMenuHandler.LevelSelectionButton", "click LevelSelectionMenuHandler.SelectLevel " + index,
                "click LevelSelectionMenuHandler.LoadLevel", "wait 0.1" }.Concat(commands).ToArray());
        }

        public static string Do(params string[] commands)
        {
            TextWriter console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                foreach (string command in commands) Host.Execute(command);
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        public static T One<T>() where T : Object => Object.FindObjectOfType<T>();

        public static T[] All<T>() where T : Object => Object.FindObjectsOfType<T>();
    }
}
