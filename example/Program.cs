// Plays the engine's part for SpawnDices: builds the scene, sends Awake and Start, then turns each
// typed command into a tap on the scene's controls followed by one fixed frame, and reports.
using System;
using UnityEngine;

var scene = new Scene();
scene.Start();
var sleep = Screen.sleepTimeout == SleepTimeout.NeverSleep ? "never" : Screen.sleepTimeout.ToString();
Console.WriteLine($"frame rate {Application.targetFrameRate}, vSync {QualitySettings.vSyncCount}, sleep {sleep}");
Console.WriteLine(scene.Report());
string line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
    Console.WriteLine(scene.Do(line) ?? scene.Report());
