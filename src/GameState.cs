/*
 * Shared enums for the game's store platform, UI animation phases, game flow, post-result choice,
 * instrument, key judgement, and what keeps a level locked.
 */
using UnityEngine;

public enum GamePlatform { None, GameCenter, GooglePlay };

public enum UIState { Stop, FadeIn, FadeOut, BlinkIn, BlinkOut, Dim, Bright, Flash, Show, Slide, Shrink, Wait, KeyIn, Share, Confirm, Play, Demo };

public enum GameState { Stop, Start, Play, Tutorial, Broken, Result };

public enum NextAction { Home, Resume, Again, Next };

public enum PlayMode { Keyboard, Drum };

public enum KeyResult { Miss, Ok, Good, Perfect };

public enum LevelLockStatus { Unlocked, RequireMasterGrades, RequireShareToday, RequirePurchase };
