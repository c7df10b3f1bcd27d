/*
 * Holds two editable settings records whose Clone methods return normalized copies: blank text
 * falls back to StringTable defaults and other text is trimmed.
 */
using System;
using Localization;

namespace LauncherEditor
{
    public sealed class UpdateVersionConfig
    {
        public string Name { get; set; } = StringTable.eK();

        /// <summary>
        /// Stamped with the local time when the object is built, formatted by StringTable.aKN();
        /// Clone re-stamps only a blank value.
        /// </summary>
        public string CreatedDate { get; set; } = DateTime.Now.ToString(StringTable.aKN());

        public string Note { get; set; } = string.Empty;

        public UpdateVersionConfig Clone()
        {
            return new UpdateVersionConfig
            {
                Name = string.IsNullOrWhiteSpace(Name) ? StringTable.eK() : Name.Trim(),
                CreatedDate = string.IsNullOrWhiteSpace(CreatedDate) ? DateTime.Now.ToString(StringTable.aKN()) : CreatedDate.Trim(),
                Note = Note?.Trim() ?? string.Empty
            };
        }
    }

    public sealed class UpdatePackageConfig
    {
        public string Md5FileListUrl { get; set; } = string.Empty;

        public string UpdateFilesPath { get; set; } = string.Empty;

        public string Version { get; set; } = StringTable.eK();

        /// <summary>
        /// Version is not counted, so a config holding only a version reports no value.
        /// </summary>
        public bool HasAnyValue()
        {
            return !string.IsNullOrWhiteSpace(Md5FileListUrl)
                || !string.IsNullOrWhiteSpace(UpdateFilesPath);
        }

        public UpdatePackageConfig Clone()
        {
            // Unlike Version, the two path fields are copied without trimming.
            return new UpdatePackageConfig
            {
                Md5FileListUrl = Md5FileListUrl,
                UpdateFilesPath = UpdateFilesPath,
                Version = string.IsNullOrWhiteSpace(Version) ? StringTable.eK() : Version.Trim()
            };
        }
    }
}
