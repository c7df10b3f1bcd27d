/*
 * Checks that a plugin.dat beside the running executable, or in a given directory, is signed and
 * carries a version. The public overloads all lead into ValidatePluginDatFile. That method skips
 * the first 50 lines, decodes each remaining line with SuperDecrypt, groups lines under the
 * recognized section headers, and rebuilds the payload from the decoded lines outside [SIGNATURE].
 * VerifyPluginSignature then checks the signature fields: the algorithm name, a SHA-256 hex hash
 * of the payload, and an RSA signature made with the key from Check_Season, which the nested DER
 * reader parses. Failures come back as false with a message in error.
 */
namespace SylaRia
{
    public static class PluginDatSeasonGuard
    {
        private const string PluginDatFileName = "plugin.dat";
        /// <summary>
        /// The MD5 of this seed, as 32 uppercase hex characters, supplies the XOR key bytes in
        /// SuperDecrypt. Changing it changes how every line decodes.
        /// </summary>
        private const string SharedSecretSeed = "REPLACE_WITH_SHARED_SECRET_SEED";

        /// <summary>
        /// The overloads without expectedToolVersion pass an empty string to the fuller overload.
        /// </summary>
        public static bool ValidatePluginDatBesideExecutable(out string error)
        {
            return ValidatePluginDatBesideExecutable(string.Empty, out error);
        }

        /// <summary>
        /// Resolves the directory from the process main module, falling back to the AppDomain base
        /// directory, and then validates the file there.
        /// </summary>
        public static bool ValidatePluginDatBesideExecutable(string expectedToolVersion, out string error)
        {
            return ValidatePluginDatInDirectory(GetExecutableDirectory(), expectedToolVersion, out error);
        }

        public static bool ValidatePluginDatInDirectory(string directory, out string error)
        {
            return ValidatePluginDatInDirectory(directory, string.Empty, out error);
        }

        /// <summary>
        /// Returns false with a message when the directory is blank or the file is missing. Any
        /// exception from the file check or from ValidatePluginDatFile, such as an unreadable file,
        /// is caught here, and its message becomes error.
        /// </summary>
        public static bool ValidatePluginDatInDirectory(string directory, string expectedToolVersion, out string error)
        {
            error = string.Empty;
            try
            {
                if (string.IsNullOrWhiteSpace(directory))
                {
                    error = "Launcher directory is empty.";
                    return false;
                }

                string pluginPath = System.IO.Path.Combine(directory, PluginDatFileName);
                if (!System.IO.File.Exists(pluginPath))
                {
                    error = "plugin.dat not found.";
                    return false;
                }

                return ValidatePluginDatFile(pluginPath, expectedToolVersion, out error);
            }
            catch (System.Exception ex)
            {
                error = ex.Message;
                return false;
            }
        }

        public static bool ValidatePluginDatFile(string path, out string error)
        {
            return ValidatePluginDatFile(path, string.Empty, out error);
        }

        public static bool ValidatePluginDatFile(string path, string expectedToolVersion, out string error)
        {
            error = string.Empty;
            // Reads all lines at once. This method does not catch I/O exceptions, so callers that
            // go through ValidatePluginDatInDirectory receive them as error text.
            string[] lines = System.IO.File.ReadAllLines(path);
            // Collects decoded lines in file order, including headers other than [SIGNATURE]. The
            // list is later joined with \n, so its exact content and order determine the hash.
            System.Collections.Generic.List<string> payload = new System.Collections.Generic.List<string>();
            string seasonVer = string.Empty;
            string toolVersion = string.Empty;
            string keyId = string.Empty;
            string alg = string.Empty;
            string payloadHash = string.Empty;
            string signatureText = string.Empty;
            // Holds the last header seen. Lines that appear before any header count as payload but
            // fill no field.
            string currentSection = string.Empty;

            // Reading starts at index 50, so the first 50 lines never contribute content. A file
            // of 50 or fewer lines leaves every field empty and fails with "signature missing".
            for (int i = 50; i < lines.Length; i++)
            {
                if (string.IsNullOrWhiteSpace(lines[i]))
                {
                    continue;
                }

                // Lines that fail to decode come back empty and are skipped below, so they neither
                // stop parsing nor enter the payload.
                string decoded = SuperDecrypt(lines[i]).Trim();
                if (decoded.Length == 0)
                {
                    continue;
                }

                // Only the fixed names in IsSectionHeader switch sections. Any other bracketed
                // text is treated as an ordinary line of the current section.
                if (IsSectionHeader(decoded))
                {
                    currentSection = decoded;
                    // The [SIGNATURE] header is kept out of the payload, so the signed content
                    // excludes the whole signature block.
                    if (!string.Equals(currentSection, "[SIGNATURE]", System.StringComparison.OrdinalIgnoreCase))
                    {
                        payload.Add(decoded);
                    }
                    continue;
                }

                // Inside [SIGNATURE], the known keys are captured and every line, known or not,
                // stays out of the payload. A repeated key keeps its last value.
                if (string.Equals(currentSection, "[SIGNATURE]", System.StringComparison.OrdinalIgnoreCase))
                {
                    if (StartsWithText(decoded, "KeyId:"))
                    {
                        keyId = ValueAfterColon(decoded);
                    }
                    else if (StartsWithText(decoded, "Alg:"))
                    {
                        alg = ValueAfterColon(decoded);
                    }
                    else if (StartsWithText(decoded, "PayloadHash:"))
                    {
                        payloadHash = ValueAfterColon(decoded);
                    }
                    else if (StartsWithText(decoded, "Sig:"))
                    {
                        signatureText = ValueAfterColon(decoded);
                    }
                    continue;
                }

                // Lines in any other section are payload. A section that follows [SIGNATURE]
                // resumes adding lines to the payload.
                payload.Add(decoded);
                if (string.Equals(currentSection, "[SEASON]", System.StringComparison.OrdinalIgnoreCase))
                {
                    // Prefixes match ignoring case, and the value is everything after the first
                    // colon, trimmed. For example, "ToolVersion: 1.2" gives "1.2".
                    if (StartsWithText(decoded, "SeasonVer:"))
                    {
                        seasonVer = ValueAfterColon(decoded);
                    }
                    else if (StartsWithText(decoded, "ToolVersion:"))
                    {
                        toolVersion = ValueAfterColon(decoded);
                    }
                }
            }

            // The signature is checked before the version fields, so a file with a bad signature
            // reports the signature error even if its versions are also missing.
            if (!VerifyPluginSignature(string.Join("\n", payload), keyId, alg, payloadHash, signatureText, out error))
            {
                return false;
            }

            // Passes when at least one of ToolVersion or SeasonVer is non-blank.
            if (string.IsNullOrWhiteSpace(toolVersion) && string.IsNullOrWhiteSpace(seasonVer))
            {
                error = "plugin.dat version missing.";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns validationError when it has non-blank text, and otherwise a fixed instruction.
        /// </summary>
        public static string BuildLauncherVersionMismatchMessage(string expectedToolVersion, string validationError)
        {
            if (!string.IsNullOrWhiteSpace(validationError))
            {
                return validationError;
            }

            return "Please use a signed plugin.dat with a version beside launcher.exe.";
        }

        /// <summary>
        /// Checks in this order: all four fields present, algorithm RSA-SHA256, payload hash,
        /// base64 decoding, then RSA verification. The first failure sets error and stops the
        /// checks.
        /// </summary>
        private static bool VerifyPluginSignature(string payload, string keyId, string alg, string payloadHash, string signatureText, out string error)
        {
            error = string.Empty;
            if (string.IsNullOrWhiteSpace(keyId)
                || string.IsNullOrWhiteSpace(alg)
                || string.IsNullOrWhiteSpace(payloadHash)
                || string.IsNullOrWhiteSpace(signatureText))
            {
                error = "plugin.dat signature missing.";
                return false;
            }

            if (!ValueEquals(alg, "RSA-SHA256"))
            {
                error = "plugin.dat signature algorithm unsupported.";
                return false;
            }

            // The hash and the RSA check use the same UTF-8 bytes of the \n-joined payload. The
            // signer must therefore join the decoded, trimmed lines with \n rather than \r\n.
            byte[] payloadBytes = System.Text.Encoding.UTF8.GetBytes(payload ?? string.Empty);
            // Sha256Hex produces lowercase hex, but ValueEquals ignores case and surrounding
            // spaces, so an uppercase PayloadHash also matches.
            if (!ValueEquals(Sha256Hex(payloadBytes), payloadHash))
            {
                error = "plugin.dat payload hash mismatch.";
                return false;
            }

            byte[] signatureBytes;
            try
            {
                signatureBytes = System.Convert.FromBase64String(signatureText.Trim());
            }
            catch
            {
                error = "plugin.dat signature base64 invalid.";
                return false;
            }

            // Errors from key parsing or from the crypto provider are caught here and reported
            // with the exception message instead of escaping.
            try
            {
                using (System.Security.Cryptography.RSACryptoServiceProvider rsa = CreateRsaFromPublicKeyPem(Check_Season.SignaturePublicKeyPem))
                {
                    // VerifyData hashes payloadBytes with SHA-256 itself and checks a PKCS#1 v1.5
                    // signature against the public key.
                    if (!rsa.VerifyData(payloadBytes, System.Security.Cryptography.CryptoConfig.MapNameToOID("SHA256"), signatureBytes))
                    {
                        error = "plugin.dat signature invalid.";
                        return false;
                    }
                }
            }
            catch (System.Exception ex)
            {
                error = "plugin.dat signature verify failed: " + ex.Message;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Turns one file line into text. Any failure, including bad base64 or a first byte other
        /// than 0xAF, yields an empty string rather than an exception.
        /// </summary>
        private static string SuperDecrypt(string line)
        {
            try
            {
                byte[] data = System.Convert.FromBase64String((line ?? string.Empty).Trim());
                if (data.Length == 0 || data[0] != 0xAF)
                {
                    return string.Empty;
                }

                System.Collections.Generic.List<byte> payload = new System.Collections.Generic.List<byte>();
                // Only every fourth byte after the marker carries data. For example, 9 bytes keep
                // data[1] and data[5]. The kept bytes are then reversed, so the last kept byte
                // becomes the first.
                for (int i = 1; i < data.Length; i += 4)
                {
                    payload.Add(data[i]);
                }
                payload.Reverse();

                string keyHex = Md5UpperHex(SharedSecretSeed);
                byte[] key = System.Text.Encoding.UTF8.GetBytes(keyHex);
                byte[] plain = new byte[payload.Count];
                for (int i = 0; i < payload.Count; i++)
                {
                    byte value = payload[i];
                    // Rotates each byte right by 3 bits within 8 bits, so 0x01 becomes 0x20. It
                    // then XORs the result with the key byte at the same position, cycling through
                    // the 32-byte key.
                    value = (byte)((value >> 3) | (value << 5));
                    plain[i] = (byte)(value ^ key[i % key.Length]);
                }

                // Trailing NUL bytes are removed, so zero padding after the text disappears.
                // Invalid UTF-8 sequences are replaced rather than rejected.
                return System.Text.Encoding.UTF8.GetString(plain).TrimEnd('\0');
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Parses a SubjectPublicKeyInfo: an outer SEQUENCE, an algorithm SEQUENCE that is read
        /// only to step past it, then a BIT STRING wrapping an RSAPublicKey SEQUENCE of modulus
        /// followed by exponent.
        /// </summary>
        private static System.Security.Cryptography.RSACryptoServiceProvider CreateRsaFromPublicKeyPem(string pem)
        {
            // Removes both PEM markers and all line breaks, leaving only the base64 body.
            string clean = (pem ?? string.Empty)
                .Replace("-----BEGIN PUBLIC KEY-----", string.Empty)
                .Replace("-----END PUBLIC KEY-----", string.Empty)
                .Replace("\r", string.Empty)
                .Replace("\n", string.Empty)
                .Trim();
            byte[] spki = System.Convert.FromBase64String(clean);
            DerReader spkiReader = new DerReader(spki);
            DerReader outer = spkiReader.ReadSequence();
            DerReader algorithmIgnored = outer.ReadSequence();
            DerReader bitString = new DerReader(outer.ReadBitString());
            DerReader rsaPublicKey = bitString.ReadSequence();
            System.Security.Cryptography.RSAParameters parameters = new System.Security.Cryptography.RSAParameters
            {
                Modulus = TrimLeadingZero(rsaPublicKey.ReadInteger()),
                Exponent = TrimLeadingZero(rsaPublicKey.ReadInteger())
            };

            System.Security.Cryptography.CspParameters csp = new System.Security.Cryptography.CspParameters
            {
                ProviderType = 24
            };
            // The caller owns the returned provider and must dispose it, as VerifyPluginSignature
            // does with using.
            System.Security.Cryptography.RSACryptoServiceProvider rsa = new System.Security.Cryptography.RSACryptoServiceProvider(csp);
            rsa.ImportParameters(parameters);
            return rsa;
        }

        /// <summary>
        /// Uses the main module's path when it can be read. Access errors or a missing module fall
        /// back to the AppDomain base directory.
        /// </summary>
        private static string GetExecutableDirectory()
        {
            try
            {
                System.Diagnostics.ProcessModule module = System.Diagnostics.Process.GetCurrentProcess().MainModule;
                if (module != null && !string.IsNullOrWhiteSpace(module.FileName))
                {
                    return System.IO.Path.GetDirectoryName(module.FileName);
                }
            }
            catch
            {
            }

            return System.AppDomain.CurrentDomain.BaseDirectory;
        }

        private static bool IsSectionHeader(string text)
        {
            // Only these ten exact names, ignoring case, count as headers. The caller has already
            // trimmed the text.
            return string.Equals(text, "[KEYAPP]", System.StringComparison.OrdinalIgnoreCase)
                || string.Equals(text, "[IPSERVER]", System.StringComparison.OrdinalIgnoreCase)
                || string.Equals(text, "[SEASON]", System.StringComparison.OrdinalIgnoreCase)
                || string.Equals(text, "[EMAIL]", System.StringComparison.OrdinalIgnoreCase)
                || string.Equals(text, "[PHANQUYEN]", System.StringComparison.OrdinalIgnoreCase)
                || string.Equals(text, "[TIMEAPI]", System.StringComparison.OrdinalIgnoreCase)
                || string.Equals(text, "[PLUGINEXPIRE]", System.StringComparison.OrdinalIgnoreCase)
                || string.Equals(text, "[ADDPLUGIN]", System.StringComparison.OrdinalIgnoreCase)
                || string.Equals(text, "[HIEUUNG]", System.StringComparison.OrdinalIgnoreCase)
                || string.Equals(text, "[SIGNATURE]", System.StringComparison.OrdinalIgnoreCase);
        }

        private static bool StartsWithText(string text, string prefix)
        {
            return (text ?? string.Empty).StartsWith(prefix ?? string.Empty, System.StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Splits on the first colon only, so "Sig: a:b" yields "a:b". With no colon, the value is
        /// empty.
        /// </summary>
        private static string ValueAfterColon(string text)
        {
            int index = (text ?? string.Empty).IndexOf(':');
            if (index >= 0)
            {
                return text.Substring(index + 1).Trim();
            }

            return string.Empty;
        }

        private static bool ValueEquals(string left, string right)
        {
            return string.Equals((left ?? string.Empty).Trim(), (right ?? string.Empty).Trim(), System.StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns the MD5 hash as 32 uppercase hex characters. The case matters because
        /// SuperDecrypt uses these characters directly as key bytes.
        /// </summary>
        private static string Md5UpperHex(string input)
        {
            using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
            {
                byte[] hash = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(input ?? string.Empty));
                System.Text.StringBuilder sb = new System.Text.StringBuilder(hash.Length * 2);
                foreach (byte item in hash)
                {
                    sb.Append(item.ToString("X2", System.Globalization.CultureInfo.InvariantCulture));
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Returns the SHA-256 hash as 64 lowercase hex characters. Null input is hashed as zero
        /// bytes.
        /// </summary>
        private static string Sha256Hex(byte[] bytes)
        {
            using (System.Security.Cryptography.SHA256 sha = System.Security.Cryptography.SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(bytes ?? new byte[0]);
                System.Text.StringBuilder sb = new System.Text.StringBuilder(hash.Length * 2);
                foreach (byte item in hash)
                {
                    sb.Append(item.ToString("x2", System.Globalization.CultureInfo.InvariantCulture));
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Leaves null, single-byte, or non-zero-led values unchanged, and strips at most one
        /// leading zero.
        /// </summary>
        private static byte[] TrimLeadingZero(byte[] value)
        {
            if (value == null || value.Length <= 1 || value[0] != 0)
            {
                return value;
            }

            byte[] trimmed = new byte[value.Length - 1];
            System.Buffer.BlockCopy(value, 1, trimmed, 0, trimmed.Length);
            return trimmed;
        }

        /// <summary>
        /// Reads DER forward-only over one byte array. Each Read call consumes the next element at
        /// _offset, and each nested reader gets its own copy of that element's content.
        /// </summary>
        private sealed class DerReader
        {
            private readonly byte[] _data;
            private int _offset;

            public DerReader(byte[] data)
            {
                _data = data ?? new byte[0];
            }

            public DerReader ReadSequence()
            {
                byte[] value = ReadValue(0x30);
                return new DerReader(value);
            }

            public byte[] ReadInteger()
            {
                return ReadValue(0x02);
            }

            /// <summary>
            /// BIT STRING content begins with an unused-bits count. Only a count of 0 is accepted,
            /// and that byte is removed before returning.
            /// </summary>
            public byte[] ReadBitString()
            {
                byte[] value = ReadValue(0x03);
                if (value.Length == 0 || value[0] != 0)
                {
                    throw new System.IO.InvalidDataException("Unsupported public key bit string.");
                }

                byte[] trimmed = new byte[value.Length - 1];
                System.Buffer.BlockCopy(value, 1, trimmed, 0, trimmed.Length);
                return trimmed;
            }

            /// <summary>
            /// Checks the tag, decodes the length, and bounds-checks it against the remaining data
            /// before copying. Any mismatch throws InvalidDataException.
            /// </summary>
            private byte[] ReadValue(byte expectedTag)
            {
                if (_offset >= _data.Length || _data[_offset++] != expectedTag)
                {
                    throw new System.IO.InvalidDataException("Invalid public key format.");
                }

                int length = ReadLength();
                if (length < 0 || _offset + length > _data.Length)
                {
                    throw new System.IO.InvalidDataException("Invalid public key length.");
                }

                byte[] value = new byte[length];
                System.Buffer.BlockCopy(_data, _offset, value, 0, length);
                _offset += length;
                return value;
            }

            /// <summary>
            /// In short form, a single byte below 0x80 is the length. In long form, the low 7 bits
            /// give 1 to 4 following big-endian length bytes, so 0x82 0x01 0x0A gives 266. A
            /// four-byte length with its top bit set becomes negative, and ReadValue rejects it.
            /// </summary>
            private int ReadLength()
            {
                if (_offset >= _data.Length)
                {
                    throw new System.IO.InvalidDataException("Invalid public key length.");
                }

                byte first = _data[_offset++];
                if ((first & 0x80) == 0)
                {
                    return first;
                }

                int count = first & 0x7F;
                if (count <= 0 || count > 4 || _offset + count > _data.Length)
                {
                    throw new System.IO.InvalidDataException("Unsupported public key length.");
                }

                int length = 0;
                for (int i = 0; i < count; i++)
                {
                    length = (length << 8) | _data[_offset++];
                }

                return length;
            }
        }
    }
}
