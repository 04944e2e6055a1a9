using System;

/// <summary>
/// None is 0 for Chars, CoopModes and InputModes, because a stored 0 reads as an unset pref.
/// </summary>
public enum Chars { None, Weltadex, Ezzil }

/// <summary>
/// The menu stores the same three values as Off, Server and Client.
/// </summary>
public enum CoopModes { None = 0, Off = 0, Master = 1, Server = 1, Slave = 2, Client = 2 }

public enum InputModes { None, Default, Leap, Touches }

public enum GameOverStates { None, Started, Completed }

public enum EnemyHitDetectionStates { None, Started, Completed }

public enum AttackTypes { Attack, Combo, SpecialAttack }

public enum LeftHandCalibrationState { None, Messuring, Calibrated }

public enum CheckCoopServerAddressStates { None, TryConnect, RequireWeltadexCoopServer, WaitForWeltadexCoopServer, Complete }

public enum WeltadexBackgroundAudioType { Normal, Combat }

public enum WeltadexActivityIndicatorStyle { Turning, Masking, Both }

public enum TouchGestures { HorizontalLine, VerticalLine, DiagonalLine, DoubleVerticalLine, Tap, DoubleTap }

public enum TouchlessGestures { HorizontalLine, VerticalLine, DiagonalLine, Circle, LeftHandPitchUp, LeftHandMoveUp }

public enum Platforms { None, All }

/// <summary>
/// Values run from 0 without gaps, since calculateDynamicDifficulty casts its loop index.
/// </summary>
public enum WeltadexEnemyType { BoneMage }

public enum ExpandConstraintDirection { None, Forward, Backward }

/// <summary>
/// The lights of dreams; the value also indexes WeltadexGame.gameItemTypes.
/// </summary>
public enum ItemAspects { Blue = 1, Green = 2, Red = 3, Violett = 4, Yellow = 5 }
