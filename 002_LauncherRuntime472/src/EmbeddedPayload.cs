/*
 * Finds the launcher project data in one of two places. The first is a JSON payload appended to
 * the running exe, laid out as [JSON bytes][8-byte length][marker] and read backwards from the end
 * of the file. The second is an encrypted package beside the exe, which is decrypted and unzipped
 * into a temp folder named after its content hash. For an appended payload the V2 marker is tried
 * first, and V1 only when V2 yields nothing. For the package path, a ".ready" file lets later runs
 * reuse the folder that was already extracted. Errors are logged and returned as null.
 */
using System;
using LauncherEditor;
using System.IO;
using System.Text;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Web.Script.Serialization;

namespace LauncherRuntime472
{
    public static class EmbeddedPayload
    {
        /// <summary>
        /// The marker is compared as UTF-8 bytes against the very last bytes of the exe file.
        /// </summary>
        public const string PayloadMarker = "SOLRAVIK_LAUNCHER_PAYLOAD_V1";
        public const string PayloadMarkerV2 = "SOLRAVIK_LAUNCHER_PAYLOAD_V2";
        public const string PackageDirectoryName = "Launcher";
        public const string PackageFileName = "launcher.pkg";
        public const string PackageProjectEntryName = "project.json";
        /// <summary>
        /// Header bytes at the start of the package, followed by a 16-byte salt, a 16-byte IV and
        /// then the ciphertext.
        /// </summary>
        private const string PackageMagic = "TSWPKG2";
        /// <summary>
        /// This is the password that PBKDF2 combines with each package's salt to derive the AES
        /// key. A package only decrypts if it was built with the same value.
        /// </summary>
        private const string PackageSecret = "PACKAGE_SECRET_PLACEHOLDER";

        /// <summary>
        /// Both payload versions share one read-only stream. Each attempt seeks relative to the end
        /// on its own, so the position left by the V2 attempt does not affect V1. Any exception is
        /// logged and gives null.
        /// </summary>
        public static ProjectFile TryLoadFromCurrentExecutable()
        {
            try
            {
                string exePath = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
                LauncherLogService.Info("Bat dau doc payload nhung tu '" + exePath + "'.");
                if (string.IsNullOrEmpty(exePath) || !File.Exists(exePath))
                {
                    LauncherLogService.Info("Khong tim thay launcher.exe de doc payload nhung.");
                    return null;
                }

                using (FileStream stream = new FileStream(exePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    // V2 is checked first and returns null without logging when its marker is
                    // absent, so that V1 can try the same file.
                    ProjectFile projectV2 = TryLoadPayloadV2(stream);
                    if (projectV2 != null)
                    {
                        return projectV2;
                    }

                    return TryLoadPayloadV1(stream);
                }
            }
            catch (Exception ex)
            {
                LauncherLogService.Error("Khong doc duoc payload nhung trong launcher.exe: " + ex);
                return null;
            }
        }

        private static ProjectFile TryLoadPayloadV2(FileStream stream)
        {
            byte[] marker = Encoding.UTF8.GetBytes(PayloadMarkerV2);
            // A file shorter than the marker plus the 8-byte length field cannot hold a trailer.
            if (stream.Length < marker.Length + 8)
            {
                return null;
            }

            byte[] markerBuffer = new byte[marker.Length];
            stream.Seek(-marker.Length, SeekOrigin.End);
            int markerRead = stream.Read(markerBuffer, 0, markerBuffer.Length);
            if (markerRead != markerBuffer.Length || !BytesEqual(markerBuffer, marker))
            {
                return null;
            }

            byte[] lengthBuffer = new byte[8];
            stream.Seek(-(marker.Length + lengthBuffer.Length), SeekOrigin.End);
            int lengthRead = stream.Read(lengthBuffer, 0, lengthBuffer.Length);
            if (lengthRead != lengthBuffer.Length)
            {
                LauncherLogService.Info("Khong doc duoc payload V2 length trong launcher.exe.");
                return null;
            }

            // BitConverter reads in machine byte order, which is little-endian on x86/x64, so the
            // writer must store the length the same way.
            long payloadLength = BitConverter.ToInt64(lengthBuffer, 0);
            // Three cases are rejected: a non-positive length; a length that cannot fit a byte
            // array; and a length reaching before the file start. Example: the 28-byte V2 marker
            // plus 8 bytes leaves at most Length − 36.
            if (payloadLength <= 0 || payloadLength > int.MaxValue || payloadLength > stream.Length - marker.Length - lengthBuffer.Length)
            {
                LauncherLogService.Info("Payload V2 json length khong hop le: " + payloadLength + ".");
                return null;
            }

            byte[] payloadBuffer = new byte[(int)payloadLength];
            // Example: for a 10,000-byte file with a 500-byte payload, the seek goes to −536 from
            // the end, which is offset 9,464.
            stream.Seek(-(marker.Length + lengthBuffer.Length + payloadLength), SeekOrigin.End);
            int payloadRead = stream.Read(payloadBuffer, 0, payloadBuffer.Length);
            if (payloadRead != payloadBuffer.Length)
            {
                LauncherLogService.Info("Khong doc duoc payload V2 json.");
                return null;
            }

            string json = Encoding.UTF8.GetString(payloadBuffer);
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            // The default limit of JavaScriptSerializer would reject large projects. Raising it
            // lets any payload that fits in the buffer be parsed.
            serializer.MaxJsonLength = int.MaxValue;
            ProjectFile project = serializer.Deserialize<ProjectFile>(json);
            LauncherLogService.Info("Da doc payload V2. So element=" + (project != null && project.Elements != null ? project.Elements.Count : 0) + ".");
            return project;
        }

        private static ProjectFile TryLoadPayloadV1(FileStream stream)
        {
            byte[] marker = Encoding.UTF8.GetBytes(PayloadMarker);
            if (stream.Length < marker.Length + 8)
            {
                LauncherLogService.Info("launcher.exe khong du do dai de chua payload nhung.");
                return null;
            }

            byte[] markerBuffer = new byte[marker.Length];
            stream.Seek(-marker.Length, SeekOrigin.End);
            int markerRead = stream.Read(markerBuffer, 0, markerBuffer.Length);
            if (markerRead != markerBuffer.Length || !BytesEqual(markerBuffer, marker))
            {
                LauncherLogService.Info("Khong tim thay payload marker trong launcher.exe.");
                return null;
            }

            byte[] lengthBuffer = new byte[8];
            stream.Seek(-(marker.Length + lengthBuffer.Length), SeekOrigin.End);
            int lengthRead = stream.Read(lengthBuffer, 0, lengthBuffer.Length);
            if (lengthRead != lengthBuffer.Length)
            {
                LauncherLogService.Info("Khong doc duoc payload length trong launcher.exe.");
                return null;
            }

            long payloadLength = BitConverter.ToInt64(lengthBuffer, 0);
            // This is the same bounds check as V2, except that the int.MaxValue case is tested
            // separately below so that it gets its own log message.
            if (payloadLength <= 0 || payloadLength > stream.Length - marker.Length - lengthBuffer.Length)
            {
                LauncherLogService.Info("Payload length khong hop le: " + payloadLength + ".");
                return null;
            }

            if (payloadLength > int.MaxValue)
            {
                LauncherLogService.Info("Payload qua lon de nap vao bo nho: " + payloadLength + ".");
                return null;
            }

            byte[] payloadBuffer = new byte[(int)payloadLength];
            stream.Seek(-(marker.Length + lengthBuffer.Length + payloadLength), SeekOrigin.End);
            int payloadRead = stream.Read(payloadBuffer, 0, payloadBuffer.Length);
            if (payloadRead != payloadBuffer.Length)
            {
                LauncherLogService.Info("Khong doc du payload bytes tu launcher.exe.");
                return null;
            }

            string json = Encoding.UTF8.GetString(payloadBuffer);
            LauncherLogService.Info("Da doc xong payload V1. So byte=" + payloadBuffer.Length + ".");
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            serializer.MaxJsonLength = int.MaxValue;
            // Deserialize can return null, for example for a JSON "null" payload. The
            // element-count log handles that case.
            ProjectFile project = serializer.Deserialize<ProjectFile>(json);
            LauncherLogService.Info("Da parse payload V1 thanh cong. So element=" + (project != null && project.Elements != null ? project.Elements.Count : 0) + ".");
            return project;
        }

        private static bool BytesEqual(byte[] left, byte[] right)
        {
            // Null arrays or arrays of different lengths compare unequal. Otherwise the comparison
            // stops at the first differing byte.
            if (left == null || right == null || left.Length != right.Length)
            {
                return false;
            }

            for (int i = 0; i < left.Length; i++)
            {
                if (left[i] != right[i])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the path to an extracted project.json, or null when the package is absent,
        /// cannot be decrypted or extracted, or has no project.json.
        /// </summary>
        public static string TryPrepareEncryptedPackage()
        {
            try
            {
                string packagePath = Path.Combine(AppContext.BaseDirectory, PackageDirectoryName, PackageFileName);
                LauncherLogService.Info("Kiem tra package ma hoa: '" + packagePath + "'.");
                if (!File.Exists(packagePath))
                {
                    LauncherLogService.Info("Khong tim thay package ma hoa.");
                    return null;
                }

                // The folder name comes from the package's SHA-256, so a changed package gets a
                // fresh folder while an unchanged one maps to the same folder on every run.
                string tempRoot = Path.Combine(Path.GetTempPath(), "SOLRAVIKLauncherPackage", ComputeFileToken(packagePath));
                string readyMarker = Path.Combine(tempRoot, ".ready");
                string projectPath = Path.Combine(tempRoot, PackageProjectEntryName);
                // Both files are required. A folder from an interrupted run has no .ready file, so
                // it falls through and is rebuilt.
                if (File.Exists(readyMarker) && File.Exists(projectPath))
                {
                    LauncherLogService.Info("Su dung package runtime da giai ma truoc do: '" + projectPath + "'.");
                    return projectPath;
                }

                if (Directory.Exists(tempRoot))
                {
                    // The folder is cleared first because ZipFile.ExtractToDirectory throws when a
                    // target file already exists.
                    Directory.Delete(tempRoot, true);
                }

                Directory.CreateDirectory(tempRoot);
                string zipPath = Path.Combine(tempRoot, "package.zip");
                DecryptPackage(packagePath, zipPath);
                ZipFile.ExtractToDirectory(zipPath, tempRoot);
                // Only the extracted entries stay; the decrypted zip itself is removed.
                File.Delete(zipPath);
                // The .ready file is written only after extraction has finished. Its content, a
                // UTC round-trip timestamp, is never read here; only its presence matters.
                File.WriteAllText(readyMarker, DateTime.UtcNow.ToString("O"), Encoding.UTF8);

                // The reuse check also needs project.json, so a package without it is re-extracted
                // on every run.
                if (!File.Exists(projectPath))
                {
                    LauncherLogService.Error("Package da giai ma nhung khong co project.json.");
                    return null;
                }

                LauncherLogService.Info("Da giai ma package launcher vao '" + tempRoot + "'.");
                return projectPath;
            }
            catch (Exception ex)
            {
                LauncherLogService.Error("Khong doc duoc package launcher ma hoa: " + ex);
                return null;
            }
        }

        /// <summary>
        /// Package layout: magic, 16-byte salt, 16-byte IV, then AES-256-CBC ciphertext with PKCS7
        /// padding. The key is 32 bytes from PBKDF2-SHA256 with 60,000 iterations.
        /// </summary>
        private static void DecryptPackage(string packagePath, string outputZipPath)
        {
            byte[] magic = Encoding.ASCII.GetBytes(PackageMagic);
            byte[] actualMagic = new byte[magic.Length];
            byte[] salt = new byte[16];
            byte[] iv = new byte[16];
            using (FileStream input = new FileStream(packagePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                ReadExact(input, actualMagic, 0, actualMagic.Length);
                if (!BytesEqual(actualMagic, magic))
                {
                    throw new InvalidDataException("Sai magic package.");
                }

                ReadExact(input, salt, 0, salt.Length);
                ReadExact(input, iv, 0, iv.Length);
                using (Rfc2898DeriveBytes derive = new Rfc2898DeriveBytes(PackageSecret, salt, 60000, HashAlgorithmName.SHA256))
                using (Aes aes = Aes.Create())
                {
                    aes.KeySize = 256;
                    aes.Mode = CipherMode.CBC;
                    aes.Padding = PaddingMode.PKCS7;
                    aes.Key = derive.GetBytes(32);
                    aes.IV = iv;
                    // CryptoStream reads on from the input's current position, which is just after
                    // the IV. That is why the header must be read first. A wrong key or corrupt
                    // data usually surfaces here as a CryptographicException on the final block.
                    using (CryptoStream crypto = new CryptoStream(input, aes.CreateDecryptor(), CryptoStreamMode.Read))
                    using (FileStream output = new FileStream(outputZipPath, FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        crypto.CopyTo(output);
                    }
                }
            }
        }

        /// <summary>
        /// Loops because Stream.Read may return fewer bytes than requested. A zero read before
        /// count is reached throws EndOfStreamException.
        /// </summary>
        private static void ReadExact(Stream stream, byte[] buffer, int offset, int count)
        {
            int totalRead = 0;
            while (totalRead < count)
            {
                int read = stream.Read(buffer, offset + totalRead, count - totalRead);
                if (read <= 0)
                {
                    throw new EndOfStreamException("Khong doc du package header.");
                }
                totalRead += read;
            }
        }

        private static string ComputeFileToken(string path)
        {
            using (SHA256 sha = SHA256.Create())
            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                byte[] hash = sha.ComputeHash(stream);
                // Hashes the whole file and keeps the first 12 bytes as 24 uppercase hex
                // characters with the dashes removed.
                return BitConverter.ToString(hash, 0, 12).Replace("-", string.Empty);
            }
        }
    }
}
