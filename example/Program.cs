// The console start: boots the host and hands it standard input, one command a line.
using System;
using UnityEngine;

namespace Example
{
    public static class Program
    {
        public static void Main()
        {
            Host.Boot();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (!Host.Execute(line)) return;
            }
            Application.Quit();
        }
    }
}
