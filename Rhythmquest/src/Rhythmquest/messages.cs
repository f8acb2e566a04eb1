/*
 * Defines the protobuf enumerations for artist status, level event kinds, music inclusion,
 * tilesets and usage approval. Each member's number is what goes on the wire, and its OriginalName
 * attribute holds the name that protobuf reflection and JSON formatting use, which can differ from
 * the C# identifier. The enums hold no state and need no call order. Renaming a C# member leaves
 * binary data readable, but changing a number changes how stored messages decode.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Rhythmquest {

  /// <summary>
  /// The C# names drop the ArtistType prefix that the original names keep, so JSON text carries
  /// ArtistTypeVerified while code says Verified. Zero is the proto3 default, so a message with no
  /// artist type set reads as Unspecified.
  /// </summary>
  public enum ArtistType {
    [pbr::OriginalName("ArtistTypeUnspecified")] Unspecified = 0,
    [pbr::OriginalName("ArtistTypeUnverified")] Unverified = 1,
    [pbr::OriginalName("ArtistTypeVerified")] Verified = 2,
  }

  /// <summary>
  /// Members are identified by number, not by declaration order: MultiHitEnemyEighth and its helper
  /// are listed beside their relatives but take 47 and 48, while Coin through FlatGround keep 35 to
  /// 46. WaterStart is the zero value, so an unset event type decodes as WaterStart.
  /// </summary>
  public enum EventType {
    [pbr::OriginalName("WaterStart")] WaterStart = 0,
    [pbr::OriginalName("WaterEnd")] WaterEnd = 1,
    [pbr::OriginalName("SpeedStart")] SpeedStart = 2,
    [pbr::OriginalName("InvisibleSpeedStart")] InvisibleSpeedStart = 3,
    [pbr::OriginalName("InvisibleSpeedEnd")] InvisibleSpeedEnd = 4,
    [pbr::OriginalName("FlyEnd")] FlyEnd = 5,
    [pbr::OriginalName("FlyStart")] FlyStart = 6,
    [pbr::OriginalName("FlyJump")] FlyJump = 7,
    [pbr::OriginalName("AirJump")] AirJump = 8,
    [pbr::OriginalName("JumpEnd")] JumpEnd = 9,
    [pbr::OriginalName("JumpEndUp")] JumpEndUp = 10,
    [pbr::OriginalName("JumpEndDown")] JumpEndDown = 11,
    [pbr::OriginalName("SpeedEnd")] SpeedEnd = 12,
    [pbr::OriginalName("JumpHoldTutorial")] JumpHoldTutorial = 13,
    [pbr::OriginalName("JumpReleaseTutorial")] JumpReleaseTutorial = 14,
    [pbr::OriginalName("NormalJump")] NormalJump = 15,
    [pbr::OriginalName("NormalJumpUp")] NormalJumpUp = 16,
    [pbr::OriginalName("NormalJumpDown")] NormalJumpDown = 17,
    [pbr::OriginalName("BeatGrid")] BeatGrid = 18,
    [pbr::OriginalName("AttackTutorial")] AttackTutorial = 19,
    [pbr::OriginalName("JumpTutorial")] JumpTutorial = 20,
    [pbr::OriginalName("JumpAttackTutorial")] JumpAttackTutorial = 21,
    [pbr::OriginalName("AttackAttackTutorial")] AttackAttackTutorial = 22,
    [pbr::OriginalName("CombinedTutorial")] CombinedTutorial = 23,
    [pbr::OriginalName("CombinedHoldTutorial")] CombinedHoldTutorial = 24,
    [pbr::OriginalName("CombinedReleaseTutorial")] CombinedReleaseTutorial = 25,
    [pbr::OriginalName("Checkpoint")] Checkpoint = 26,
    [pbr::OriginalName("LevelEnd")] LevelEnd = 27,
    [pbr::OriginalName("SpikeEnemy")] SpikeEnemy = 28,
    [pbr::OriginalName("SingleEnemy")] SingleEnemy = 29,
    [pbr::OriginalName("MovingEnemy")] MovingEnemy = 30,
    [pbr::OriginalName("DoubleEnemy")] DoubleEnemy = 31,
    [pbr::OriginalName("DoubleEnemyHelper")] DoubleEnemyHelper = 32,
    [pbr::OriginalName("MultiHitEnemy")] MultiHitEnemy = 33,
    [pbr::OriginalName("MultiHitEnemyHelper")] MultiHitEnemyHelper = 34,
    /// <summary>
    /// New numbers here must stay unique across the whole enum, since a repeated value would make
    /// two names decode to one member.
    /// </summary>
    [pbr::OriginalName("MultiHitEnemyEighth")] MultiHitEnemyEighth = 47,
    [pbr::OriginalName("MultiHitEnemyHelperEighth")] MultiHitEnemyHelperEighth = 48,
    [pbr::OriginalName("Coin")] Coin = 35,
    [pbr::OriginalName("RampUp1")] RampUp1 = 36,
    [pbr::OriginalName("RampDown1")] RampDown1 = 37,
    [pbr::OriginalName("RampUp2")] RampUp2 = 38,
    [pbr::OriginalName("RampDown2")] RampDown2 = 39,
    [pbr::OriginalName("RampUp3")] RampUp3 = 40,
    [pbr::OriginalName("RampDown3")] RampDown3 = 41,
    [pbr::OriginalName("RampUp4")] RampUp4 = 42,
    [pbr::OriginalName("RampDown4")] RampDown4 = 43,
    [pbr::OriginalName("RampUp5")] RampUp5 = 44,
    [pbr::OriginalName("RampDown5")] RampDown5 = 45,
    [pbr::OriginalName("FlatGround")] FlatGround = 46,
  }

  /// <summary>
  /// Zero is the default, so a message without this field set reads as MusicInclusionDenied.
  /// </summary>
  public enum MusicInclusionType {
    [pbr::OriginalName("MusicInclusionDenied")] MusicInclusionDenied = 0,
    [pbr::OriginalName("MusicInclusionApproved")] MusicInclusionApproved = 1,
  }

  /// <summary>
  /// World1 is the zero value, so a message without a tileset yields World1.
  /// </summary>
  public enum TilesetType {
    [pbr::OriginalName("World1")] World1 = 0,
    [pbr::OriginalName("World1Grass")] World1Grass = 1,
    [pbr::OriginalName("World2")] World2 = 2,
    [pbr::OriginalName("World3")] World3 = 3,
    [pbr::OriginalName("World4")] World4 = 4,
    [pbr::OriginalName("World5")] World5 = 5,
    [pbr::OriginalName("World6")] World6 = 6,
  }

  /// <summary>
  /// Ordered from UsageDenied at 0 to UsageApproved at 3. An unset field reads as UsageDenied.
  /// </summary>
  public enum UsageType {
    [pbr::OriginalName("UsageDenied")] UsageDenied = 0,
    [pbr::OriginalName("UsagePartiallyApproved")] UsagePartiallyApproved = 1,
    [pbr::OriginalName("UsageMostlyApproved")] UsageMostlyApproved = 2,
    [pbr::OriginalName("UsageApproved")] UsageApproved = 3,
  }

}

#endregion Designer generated code
