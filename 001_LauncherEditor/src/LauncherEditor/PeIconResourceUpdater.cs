using System.IO;
using System.Linq;
using System.Text;
using AsmResolver;
using AsmResolver.PE;
using AsmResolver.PE.Builder;
using AsmResolver.PE.Win32Resources;
using AsmResolver.PE.Win32Resources.Icon;

namespace LauncherEditor;

/// <summary>
/// Writes the exported launcher's Win32 resources: the file icon from an .ico file and the
/// application manifest. The exe is read, its resource tree changed and the file rebuilt in place.
/// </summary>
internal static class PeIconResourceUpdater
{
    /// <summary>
    /// Language id 0 is used for every resource written here, so icon and manifest entries share
    /// one language.
    /// </summary>
    private const uint NeutralLanguage = 0;

    /// <summary>Replaces every icon group of the exe with one group holding all images of the .ico file.</summary>
    public static void ApplyIcon(string exePath, string iconPath)
    {
        byte[] ico = File.ReadAllBytes(iconPath);
        using var reader = new BinaryReader(new MemoryStream(ico));
        // ICO header: a reserved word, the type (1 for icons, 2 for cursors), then the image
        // count.
        reader.ReadUInt16();
        ushort type = reader.ReadUInt16();
        ushort count = reader.ReadUInt16();
        if (type != 1 || count == 0)
        {
            throw new InvalidDataException($"'{iconPath}' is not an icon file.");
        }

        var group = new IconGroup(1u, NeutralLanguage) { Type = IconType.Icon };
        for (ushort index = 0; index < count; index++)
        {
            // Each 16-byte directory entry holds width, height, colour count, a reserved byte,
            // planes, bit depth, data size and the data offset from the file start.
            byte width = reader.ReadByte();
            byte height = reader.ReadByte();
            byte colorCount = reader.ReadByte();
            reader.ReadByte();
            ushort planes = reader.ReadUInt16();
            ushort bitsPerPixel = reader.ReadUInt16();
            int size = reader.ReadInt32();
            int offset = reader.ReadInt32();
            // Icon ids run 1..count in file order. The group refers to its images by these ids.
            group.Icons.Add(new IconEntry((ushort)(index + 1), NeutralLanguage)
            {
                Width = width,
                Height = height,
                ColorCount = colorCount,
                Planes = planes,
                BitsPerPixel = bitsPerPixel,
                PixelData = new DataSegment(ico.Skip(offset).Take(size).ToArray())
            });
        }

        Rewrite(exePath, root =>
        {
            // Both the images and the groups are removed first, so old images under other ids do
            // not stay in the exe.
            root.RemoveEntry(ResourceType.Icon);
            root.RemoveEntry(ResourceType.GroupIcon);
            var icons = new IconResource(IconType.Icon);
            icons.Groups.Add(group);
            icons.InsertIntoDirectory(root);
        });
    }

    /// <summary>Sets the exe's application manifest (RT_MANIFEST, id 1).</summary>
    public static void ApplyManifest(string exePath, string manifestXml)
    {
        Rewrite(exePath, root =>
        {
            var manifests = new ResourceDirectory(ResourceType.Manifest);
            var manifest = new ResourceDirectory(1u);
            manifest.Entries.Add(new ResourceData(NeutralLanguage, new DataSegment(Encoding.UTF8.GetBytes(manifestXml))));
            manifests.Entries.Add(manifest);
            // The whole manifest directory is replaced, so any other manifest ids or languages are
            // dropped.
            root.InsertOrReplaceEntry(manifests);
        });
    }

    private static void Rewrite(string exePath, System.Action<ResourceDirectory> change)
    {
        // The file is read completely before anything is written, because the same path is
        // overwritten at the end.
        PEImage image = PEImage.FromBytes(File.ReadAllBytes(exePath), new PEReaderParameters());
        // An exe without resources gets a new root directory.
        var root = image.Resources as ResourceDirectory ?? new ResourceDirectory(0u);
        change(root);
        image.Resources = root;
        var output = new MemoryStream();
        // The image is built into memory first. A failure while building leaves the exe on disk
        // unchanged.
        image.ToPEFile(new ManagedPEFileBuilder()).Write(output);
        File.WriteAllBytes(exePath, output.ToArray());
    }
}
