// Stands in for the Unity player: loads the first scene, then plays frames as typed commands ask.
using System;
using UnityEngine;

public static class Program {
	public static void Main(string[] args) {
		Scenes.Register();
		Host.Reset(args.Length > 0 ? args[0] : "playerprefs.txt");
		Host.LoadScene("Splash");
		string line;
		while ((line = Console.ReadLine()) != null && Commands.Run(line)) { }
	}
}
