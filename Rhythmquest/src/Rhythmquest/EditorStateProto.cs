/*
 * Defines two protocol buffer message types. The first holds repeated event and checkpoint
 * messages. The second holds three instances of the first in fields named easy, normal and hard,
 * plus level, music, publish and artist sub-messages and a version string. Both types serialize
 * through Google.Protobuf: WriteTo and MergeFrom(CodedInputStream) hand off to the library, which
 * calls back into the explicit IBufferMessage InternalWriteTo and InternalMergeFrom members.
 * Because EditorStateProto nests DifficultyChart, writing, sizing, merging, cloning and comparing
 * it recurse into each chart that is present. Tags that neither type recognizes are kept in an
 * unknown-field set and written back out, so such data round-trips unchanged.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Rhythmquest {

/// <summary>
/// Message with two repeated message-typed fields, events (field 1) and checkpoints (field 2). Both
/// lists are readonly and never null, so callers change them through the Events and Checkpoints
/// collections rather than by assigning new lists.
/// </summary>
[global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
public sealed class DifficultyChart : pb::IMessage<DifficultyChart>
    , pb::IBufferMessage
{
    /// <summary>
    /// Shared parser whose factory makes an empty instance for each parse; the library then fills
    /// that instance through InternalMergeFrom.
    /// </summary>
    private static readonly pb::MessageParser<DifficultyChart> _parser = new pb::MessageParser<DifficultyChart>(() => new DifficultyChart());
    /// <summary>
    /// Holds fields read from input whose tags this type does not handle. It stays null until such
    /// a field is seen, so the write, size, equality and hash methods each check for null before
    /// using it.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pb::MessageParser<DifficultyChart> Parser { get { return _parser; } }

    /// <summary>
    /// Index 5 selects this type's entry in the reflection descriptor's MessageTypes list, which
    /// reflection-based code such as the JSON formatter behind ToString relies on.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::Rhythmquest.EditorStateProtoReflection.Descriptor.MessageTypes[5]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public DifficultyChart() {
    }

    /// <summary>
    /// Copy constructor behind Clone: both lists are cloned and the unknown fields copied, so
    /// adding or removing entries on the copy leaves the source's lists as they were.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public DifficultyChart(DifficultyChart other) : this() {
      events_ = other.events_.Clone();
      checkpoints_ = other.checkpoints_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public DifficultyChart Clone() {
      return new DifficultyChart(this);
    }

    /// <summary>Field number for the "events" field.</summary>
    public const int EventsFieldNumber = 1;
    /// <summary>
    /// Tag 10 is field 1 shifted left three bits (8) plus wire type 2 (length-delimited), the form
    /// in which each event message is written and recognized when read.
    /// </summary>
    private static readonly pb::FieldCodec<global::Rhythmquest.EventDataProto> _repeated_events_codec
        = pb::FieldCodec.ForMessage(10, global::Rhythmquest.EventDataProto.Parser);
    private readonly pbc::RepeatedField<global::Rhythmquest.EventDataProto> events_ = new pbc::RepeatedField<global::Rhythmquest.EventDataProto>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public pbc::RepeatedField<global::Rhythmquest.EventDataProto> Events {
      get { return events_; }
    }

    /// <summary>Field number for the "checkpoints" field.</summary>
    public const int CheckpointsFieldNumber = 2;
    /// <summary>
    /// Tag 18 = (2 &lt;&lt; 3) | 2, field 2 as a length-delimited message.
    /// </summary>
    private static readonly pb::FieldCodec<global::Rhythmquest.CheckpointDataProto> _repeated_checkpoints_codec
        = pb::FieldCodec.ForMessage(18, global::Rhythmquest.CheckpointDataProto.Parser);
    private readonly pbc::RepeatedField<global::Rhythmquest.CheckpointDataProto> checkpoints_ = new pbc::RepeatedField<global::Rhythmquest.CheckpointDataProto>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public pbc::RepeatedField<global::Rhythmquest.CheckpointDataProto> Checkpoints {
      get { return checkpoints_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as DifficultyChart);
    }

    /// <summary>
    /// Null is never equal. Otherwise both lists must match element by element in order, and the
    /// unknown fields must match too, so two charts that differ only in unrecognized data compare
    /// unequal.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool Equals(DifficultyChart other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if(!events_.Equals(other.events_)) return false;
      if(!checkpoints_.Equals(other.checkpoints_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// XORs the list hashes into a start value of 1, so messages that are equal also hash equal;
    /// the unknown-field set contributes only when present.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      hash ^= events_.GetHashCode();
      hash ^= checkpoints_.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override string ToString() {
      // ToDiagnosticString renders the message as JSON; the DebuggerDisplay attribute on the class
      // shows this text in the debugger.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    /// <summary>
    /// Delegates to the library, which calls InternalWriteTo with a write context over the stream.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    /// <summary>
    /// Writes each events entry, then each checkpoints entry, each as its own tag plus a
    /// length-prefixed message, then any preserved unknown fields; an empty list writes nothing.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      events_.WriteTo(ref output, _repeated_events_codec);
      checkpoints_.WriteTo(ref output, _repeated_checkpoints_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    /// <summary>
    /// Byte count that InternalWriteTo will produce. When this chart is nested, the library uses it
    /// for the length prefix, so it has to stay in step with InternalWriteTo.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      size += events_.CalculateSize(_repeated_events_codec);
      size += checkpoints_.CalculateSize(_repeated_checkpoints_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    /// <summary>
    /// Appends other's entries after this chart's own instead of replacing them, so merging a chart
    /// with 3 events into one with 2 leaves 5. A null argument is ignored.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(DifficultyChart other) {
      if (other == null) {
        return;
      }
      events_.Add(other.events_);
      checkpoints_.Add(other.checkpoints_);
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    /// <summary>
    /// Reads tags until ReadTag returns 0, at the end of the input or of the enclosing
    /// length-limited message. Each tag 10 or 18 appends one decoded message to its list, so
    /// repeated occurrences accumulate in the order read.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            // Keeping the field here, rather than skipping it, lets a chart that carries fields
            // this type does not define write them back unchanged.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            events_.AddEntriesFrom(ref input, _repeated_events_codec);
            break;
          }
          case 18: {
            checkpoints_.AddEntriesFrom(ref input, _repeated_checkpoints_codec);
            break;
          }
        }
      }
    }

}

/// <summary>
/// Top-level message that combines three DifficultyChart fields with LevelMetadata, MusicData,
/// PublishMetadata and ArtistMetadata sub-messages and an EditorVersion string. Each sub-message is
/// null until it is set or read, and that presence decides whether it is written, sized, hashed and
/// merged.
/// </summary>
[global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
public sealed class EditorStateProto : pb::IMessage<EditorStateProto>
    , pb::IBufferMessage
{
  /// <summary>
  /// Shared parser whose factory makes an empty instance for each parse, filled through
  /// InternalMergeFrom.
  /// </summary>
  private static readonly pb::MessageParser<EditorStateProto> _parser = new pb::MessageParser<EditorStateProto>(() => new EditorStateProto());
  private pb::UnknownFieldSet _unknownFields;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public static pb::MessageParser<EditorStateProto> Parser { get { return _parser; } }

  /// <summary>
  /// Index 6 selects this type's entry in the reflection descriptor's MessageTypes list, one past
  /// DifficultyChart.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public static pbr::MessageDescriptor Descriptor {
    get { return global::Rhythmquest.EditorStateProtoReflection.Descriptor.MessageTypes[6]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public EditorStateProto() {
  }

  /// <summary>
  /// Copies each present sub-message through its own Clone, so the copy shares no sub-message
  /// object with the source; absent ones stay null. The version string is assigned directly, which
  /// is enough because strings are immutable.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public EditorStateProto(EditorStateProto other) : this() {
    easyChart_ = other.easyChart_ != null ? other.easyChart_.Clone() : null;
    normalChart_ = other.normalChart_ != null ? other.normalChart_.Clone() : null;
    hardChart_ = other.hardChart_ != null ? other.hardChart_.Clone() : null;
    levelData_ = other.levelData_ != null ? other.levelData_.Clone() : null;
    music_ = other.music_ != null ? other.music_.Clone() : null;
    publishData_ = other.publishData_ != null ? other.publishData_.Clone() : null;
    editorVersion_ = other.editorVersion_;
    artistData_ = other.artistData_ != null ? other.artistData_.Clone() : null;
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public EditorStateProto Clone() {
    return new EditorStateProto(this);
  }

  /// <summary>
  /// Starts empty and the setter rejects null, so this is never null. The empty value is treated as
  /// unset: it is not written, sized, hashed or merged. It is field 7 on the wire, written between
  /// PublishData and ArtistData.
  /// </summary>
  private string editorVersion_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public string EditorVersion {
    get { return editorVersion_; }
    set {
      // CheckNotNull throws ArgumentNullException for null; to clear the version, assign the empty
      // string.
      editorVersion_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "easy_chart" field.</summary>
  public const int EasyChartFieldNumber = 1;
  /// <summary>
  /// This setter, like the other sub-message setters below, stores the given reference without
  /// copying, so later changes to that object show through this message. Assigning null clears the
  /// field.
  /// </summary>
  private global::Rhythmquest.DifficultyChart easyChart_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public global::Rhythmquest.DifficultyChart EasyChart {
    get { return easyChart_; }
    set {
      easyChart_ = value;
    }
  }

  /// <summary>Field number for the "normal_chart" field.</summary>
  public const int NormalChartFieldNumber = 2;
  private global::Rhythmquest.DifficultyChart normalChart_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public global::Rhythmquest.DifficultyChart NormalChart {
    get { return normalChart_; }
    set {
      normalChart_ = value;
    }
  }

  /// <summary>Field number for the "hard_chart" field.</summary>
  public const int HardChartFieldNumber = 3;
  private global::Rhythmquest.DifficultyChart hardChart_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public global::Rhythmquest.DifficultyChart HardChart {
    get { return hardChart_; }
    set {
      hardChart_ = value;
    }
  }

  /// <summary>Field number for the "level_data" field.</summary>
  public const int LevelDataFieldNumber = 4;
  private global::Rhythmquest.LevelMetadata levelData_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public global::Rhythmquest.LevelMetadata LevelData {
    get { return levelData_; }
    set {
      levelData_ = value;
    }
  }

  /// <summary>Field number for the "music" field.</summary>
  public const int MusicFieldNumber = 5;
  private global::Rhythmquest.MusicData music_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public global::Rhythmquest.MusicData Music {
    get { return music_; }
    set {
      music_ = value;
    }
  }

  /// <summary>Field number for the "publish_data" field.</summary>
  public const int PublishDataFieldNumber = 6;
  private global::Rhythmquest.PublishMetadata publishData_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public global::Rhythmquest.PublishMetadata PublishData {
    get { return publishData_; }
    set {
      publishData_ = value;
    }
  }

  /// <summary>Field number for the "editor_version" field.</summary>
  public const int EditorVersionFieldNumber = 7;

  /// <summary>Field number for the "artist_data" field.</summary>
  public const int ArtistDataFieldNumber = 8;
  private global::Rhythmquest.ArtistMetadata artistData_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public global::Rhythmquest.ArtistMetadata ArtistData {
    get { return artistData_; }
    set {
      artistData_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public override bool Equals(object other) {
    return Equals(other as EditorStateProto);
  }

  /// <summary>
  /// Sub-messages are compared with object.Equals, so two absent fields are equal, but an absent
  /// field and a present empty message are not. The version compares by string value, and unknown
  /// fields must also match.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public bool Equals(EditorStateProto other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    if (!object.Equals(EasyChart, other.EasyChart)) return false;
    if (!object.Equals(NormalChart, other.NormalChart)) return false;
    if (!object.Equals(HardChart, other.HardChart)) return false;
    if (!object.Equals(LevelData, other.LevelData)) return false;
    if (!object.Equals(Music, other.Music)) return false;
    if (!object.Equals(PublishData, other.PublishData)) return false;
    if (EditorVersion != other.EditorVersion) return false;
    if (!object.Equals(ArtistData, other.ArtistData)) return false;
    return Equals(_unknownFields, other._unknownFields);
  }

  /// <summary>
  /// Skips absent sub-messages and an empty version, XORing the rest into a start value of 1, so
  /// hashing agrees with Equals.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public override int GetHashCode() {
    int hash = 1;
    if (easyChart_ != null) hash ^= EasyChart.GetHashCode();
    if (normalChart_ != null) hash ^= NormalChart.GetHashCode();
    if (hardChart_ != null) hash ^= HardChart.GetHashCode();
    if (levelData_ != null) hash ^= LevelData.GetHashCode();
    if (music_ != null) hash ^= Music.GetHashCode();
    if (publishData_ != null) hash ^= PublishData.GetHashCode();
    if (EditorVersion.Length != 0) hash ^= EditorVersion.GetHashCode();
    if (artistData_ != null) hash ^= ArtistData.GetHashCode();
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public override string ToString() {
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public void WriteTo(pb::CodedOutputStream output) {
    output.WriteRawMessage(this);
  }

  /// <summary>
  /// Writes present fields in field-number order, 1 through 8, each as a one-byte tag (field
  /// &lt;&lt; 3 | 2, e.g. 5 &lt;&lt; 3 | 2 = 42 for Music) followed by a length-prefixed body. A
  /// present but empty sub-message is still written as its tag and a zero length, so its presence
  /// survives a round trip. Unknown fields go last.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
    if (easyChart_ != null) {
      output.WriteRawTag(10);
      output.WriteMessage(EasyChart);
    }
    if (normalChart_ != null) {
      output.WriteRawTag(18);
      output.WriteMessage(NormalChart);
    }
    if (hardChart_ != null) {
      output.WriteRawTag(26);
      output.WriteMessage(HardChart);
    }
    if (levelData_ != null) {
      output.WriteRawTag(34);
      output.WriteMessage(LevelData);
    }
    if (music_ != null) {
      output.WriteRawTag(42);
      output.WriteMessage(Music);
    }
    if (publishData_ != null) {
      output.WriteRawTag(50);
      output.WriteMessage(PublishData);
    }
    if (EditorVersion.Length != 0) {
      output.WriteRawTag(58);
      output.WriteString(EditorVersion);
    }
    if (artistData_ != null) {
      output.WriteRawTag(66);
      output.WriteMessage(ArtistData);
    }
    if (_unknownFields != null) {
      _unknownFields.WriteTo(ref output);
    }
  }

  /// <summary>
  /// Counts 1 byte per tag because every tag here is under 128 and fits in one varint byte.
  /// ComputeMessageSize adds the length prefix to the body size, so an easy chart whose body is 5
  /// bytes counts 1 + 1 + 5 = 7.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public int CalculateSize() {
    int size = 0;
    if (easyChart_ != null) {
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(EasyChart);
    }
    if (normalChart_ != null) {
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(NormalChart);
    }
    if (hardChart_ != null) {
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(HardChart);
    }
    if (levelData_ != null) {
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(LevelData);
    }
    if (music_ != null) {
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(Music);
    }
    if (publishData_ != null) {
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(PublishData);
    }
    // ComputeStringSize counts the UTF-8 byte length plus its length prefix, so a 5-character
    // ASCII version adds 1 + 1 + 5 = 7.
    if (EditorVersion.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(EditorVersion);
    }
    if (artistData_ != null) {
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(ArtistData);
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  /// <summary>
  /// Merges field by field. A sub-message present in other is merged into this one's, after an
  /// empty instance is created if this one's is absent, so nested charts append their lists rather
  /// than being replaced. Fields absent from other stay as they are, and a null argument is
  /// ignored.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public void MergeFrom(EditorStateProto other) {
    if (other == null) {
      return;
    }
    if (other.easyChart_ != null) {
      // Created through the property setter so the merge below has a target; the merge copies into
      // this message's own chart and never adopts other's object.
      if (easyChart_ == null) {
        EasyChart = new global::Rhythmquest.DifficultyChart();
      }
      EasyChart.MergeFrom(other.EasyChart);
    }
    if (other.normalChart_ != null) {
      if (normalChart_ == null) {
        NormalChart = new global::Rhythmquest.DifficultyChart();
      }
      NormalChart.MergeFrom(other.NormalChart);
    }
    if (other.hardChart_ != null) {
      if (hardChart_ == null) {
        HardChart = new global::Rhythmquest.DifficultyChart();
      }
      HardChart.MergeFrom(other.HardChart);
    }
    if (other.levelData_ != null) {
      if (levelData_ == null) {
        LevelData = new global::Rhythmquest.LevelMetadata();
      }
      LevelData.MergeFrom(other.LevelData);
    }
    if (other.music_ != null) {
      if (music_ == null) {
        Music = new global::Rhythmquest.MusicData();
      }
      Music.MergeFrom(other.Music);
    }
    if (other.publishData_ != null) {
      if (publishData_ == null) {
        PublishData = new global::Rhythmquest.PublishMetadata();
      }
      PublishData.MergeFrom(other.PublishData);
    }
    // The non-empty check matches InternalWriteTo: an empty version counts as unset, so merging
    // never clears a version already held.
    if (other.EditorVersion.Length != 0) {
      EditorVersion = other.EditorVersion;
    }
    if (other.artistData_ != null) {
      if (artistData_ == null) {
        ArtistData = new global::Rhythmquest.ArtistMetadata();
      }
      ArtistData.MergeFrom(other.ArtistData);
    }
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public void MergeFrom(pb::CodedInputStream input) {
    input.ReadRawMessage(this);
  }

  /// <summary>
  /// Reads tags until ReadTag returns 0. A sub-message tag first creates that field if it is
  /// absent, so a field appearing twice in the input is merged rather than replaced. Tags outside
  /// 10 to 66 go to the unknown-field set.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
    uint tag;
    while ((tag = input.ReadTag()) != 0) {
    if ((tag & 7) == 4) {
      // Abort on any end group tag.
      return;
    }
    switch(tag) {
        default:
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
          break;
        case 10: {
          if (easyChart_ == null) {
            EasyChart = new global::Rhythmquest.DifficultyChart();
          }
          // ReadMessage reads the length prefix and limits parsing to that many bytes; at that
          // limit the nested InternalMergeFrom sees tag 0 and returns.
          input.ReadMessage(EasyChart);
          break;
        }
        case 18: {
          if (normalChart_ == null) {
            NormalChart = new global::Rhythmquest.DifficultyChart();
          }
          input.ReadMessage(NormalChart);
          break;
        }
        case 26: {
          if (hardChart_ == null) {
            HardChart = new global::Rhythmquest.DifficultyChart();
          }
          input.ReadMessage(HardChart);
          break;
        }
        case 34: {
          if (levelData_ == null) {
            LevelData = new global::Rhythmquest.LevelMetadata();
          }
          input.ReadMessage(LevelData);
          break;
        }
        case 42: {
          if (music_ == null) {
            Music = new global::Rhythmquest.MusicData();
          }
          input.ReadMessage(Music);
          break;
        }
        case 50: {
          if (publishData_ == null) {
            PublishData = new global::Rhythmquest.PublishMetadata();
          }
          input.ReadMessage(PublishData);
          break;
        }
        case 58: {
          // ReadString decodes a length-prefixed UTF-8 string; when tag 58 appears more than once,
          // the last occurrence wins.
          EditorVersion = input.ReadString();
          break;
        }
        // Tag 66 = (8 << 3) | 2, field 8 as a length-delimited message.
        case 66: {
          if (artistData_ == null) {
            ArtistData = new global::Rhythmquest.ArtistMetadata();
          }
          input.ReadMessage(ArtistData);
          break;
        }
      }
    }
  }

}

}

#endregion
