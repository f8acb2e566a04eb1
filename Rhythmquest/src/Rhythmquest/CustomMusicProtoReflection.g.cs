#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Rhythmquest {
  
  /// <summary>Holder for reflection information generated from CustomMusicProto.proto</summary>
  public static partial class CustomMusicProtoReflection {

    #region Descriptor
      /// <summary>File descriptor for CustomMusicProto.proto</summary>
      public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    private static pbr::FileDescriptor descriptor;

    static CustomMusicProtoReflection() {
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChZDdXN0b21NdXNpY1Byb3RvLnByb3RvEgtyaHl0aG1xdWVzdCJkChBDdXN0",
            "b21NdXNpY1Byb3RvEhsKE011c2ljQnl0ZXNFbmNyeXB0ZWQYASABKAwSEAoI",
            "RmlsZW5hbWUYAiABKAkSFQoNT2Zmc2V0U2FtcGxlcxgDIAEoBRIKCgJJdhgE",
            "IAEoDGIGcHJvdG8z"));
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Rhythmquest.CustomMusicProto), global::Rhythmquest.CustomMusicProto.Parser, new[]{ "MusicBytesEncrypted", "Filename", "OffsetSamples", "Iv" }, null, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
