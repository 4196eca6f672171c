/*
 * Shared static game values: a required-score table, Unity layer indices and scene names. The
 * layer indices and scene names must match the project's layer settings and build scenes.
 */
using UnityEngine;

namespace Assets.Scripts
{
    public class Constants
    {
        /// <summary>
        /// Returns the one shared array, so writing an element changes it for every caller.
        /// </summary>
        public static int[] RequiredScores
        {
            get { return _requiredScores; }
        }


        static int[] _requiredScores = new int[3] { 99, 30, 25 };

        public static class Layers
        {
            public const int Background = 13;
            public const int Fill = 15;
            public const int Fog = 14;
            public const int Hurt = 9;
            public const int Kill = 10;
            public const int Safe = 11;
            public const int Wall = 12;
            public const int Wing = 8;
            public const int WingUnlit = 16;
        }

        public static class Scenes
        {
            public const string Game = "Game";
            public const string Startup = "Startup";
        }
    }
}
