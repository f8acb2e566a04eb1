#!/usr/bin/env python3
"""Regenerates the *.g.cs files of this folder from its .proto files with protoc.

Usage: python3 protogen.py [path/to/protoc]   (without a path, Google.Protobuf.Tools 3.36.2 is
restored from NuGet into a temporary folder to get one).

protoc's output is trimmed to what the folder does not already hold:
- the classes kept by hand (DifficultyChart and EditorStateProto in EditorStateProto.cs, the enums
  in messages.cs, CustomMusicProtoReflection in CustomMusicProtoReflection.g.cs) are dropped;
- the GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE branches (for runtimes older than 3.15) are
  dropped, as in the hand-kept files.
"""
import glob, os, platform, re, subprocess, sys, tempfile

HERE = os.path.dirname(os.path.abspath(__file__))
TOOLS_VERSION = "3.36.2"
# .proto file -> (file written here, top-level types dropped from protoc's output)
OUTPUTS = {
    "messages.proto": ("MessagesReflection.g.cs",
                       ["ArtistType", "EventType", "MusicInclusionType", "TilesetType", "UsageType"]),
    "EditorStateProto.proto": ("EditorStateProto.g.cs", ["DifficultyChart", "EditorStateProto"]),
    "CustomMusicProto.proto": ("CustomMusicProto.g.cs", ["CustomMusicProtoReflection"]),
    "CustomLevelProto.proto": ("CustomLevelProto.g.cs", []),
}


def restore_protoc(tmp):
    with open(os.path.join(tmp, "tools.csproj"), "w") as f:
        f.write('<Project Sdk="Microsoft.NET.Sdk"><PropertyGroup><TargetFramework>net10.0'
                '</TargetFramework></PropertyGroup><ItemGroup><PackageReference '
                f'Include="Google.Protobuf.Tools" Version="{TOOLS_VERSION}" /></ItemGroup></Project>')
    subprocess.run(["dotnet", "restore", "--packages", os.path.join(tmp, "pkgs")], cwd=tmp, check=True)
    arch = {"x86_64": "x64", "aarch64": "aarch64"}[platform.machine()]
    protoc = glob.glob(os.path.join(tmp, "pkgs", "google.protobuf.tools", TOOLS_VERSION, "tools",
                                    f"linux_{arch}", "protoc"))[0]
    os.chmod(protoc, 0o755)
    return protoc


def drop_compatibility_branches(lines):
    out, skipping = [], False
    for line in lines:
        directive = line.strip()
        if directive == "#if !GOOGLE_PROTOBUF_REFSTRUCT_COMPATIBILITY_MODE":
            continue
        if directive == "#else":
            skipping = True
            continue
        if directive == "#endif":
            skipping = False
            continue
        if not skipping:
            out.append(line)
    return out


def drop_type(lines, name):
    """Removes the top-level type `name` with the comment and attribute lines just above it."""
    start = next(i for i, l in enumerate(lines)
                 if re.match(rf"  public (sealed |static )?(partial )?(class|enum) {name}\b", l))
    end = lines.index("  }\n", start)
    while lines[start - 1].startswith(("  ///", "  [")):
        start -= 1
    if lines[end + 1] == "\n":
        end += 1
    return lines[:start] + lines[end + 1:]


def main():
    with tempfile.TemporaryDirectory() as tmp:
        protoc = sys.argv[1] if len(sys.argv) > 1 else restore_protoc(tmp)
        out_dir = os.path.join(tmp, "out")
        os.mkdir(out_dir)
        subprocess.run([protoc, "-I" + HERE, "--csharp_out=" + out_dir, "--csharp_opt=file_extension=.g.cs",
                        *[os.path.join(HERE, p) for p in OUTPUTS]], check=True)
        for proto, (target, dropped) in OUTPUTS.items():
            # protoc names its output after the .proto file in PascalCase (messages -> Messages).
            expected = os.path.splitext(proto)[0].lower() + ".g.cs"
            generated = next(n for n in os.listdir(out_dir) if n.lower() == expected)
            with open(os.path.join(out_dir, generated)) as f:
                lines = drop_compatibility_branches(f.readlines())
            for name in dropped:
                lines = drop_type(lines, name)
            with open(os.path.join(HERE, target), "w") as f:
                f.writelines(lines)
            print("wrote", target)


main()
