using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using AlvaNix;
using KGySoft.Serialization.Binary;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using static AlvaNix.Utils;

namespace QuareTro {
    public static class Utilities {

        #region Validation

        /// <summary>
        /// Sanitizes a string from unwanted characters
        /// </summary>
        /// <param name="str"></param>
        /// <param name="allowLetters"></param>
        /// <param name="allowNumbers"></param>
        /// <param name="allowPunctuation"></param>
        /// <param name="allowSeparators"></param>
        /// <param name="allowSymbols"></param>
        /// <param name="allowControls"></param>
        /// <param name="allowedChars">These characters are never filtered out</param>
        /// <returns></returns>
        public static string SanitizeString(string str,
            bool allowLetters = false,
            bool allowNumbers = false,
            bool allowPunctuation = false,
            bool allowSeparators = false,
            bool allowSymbols = false,
            bool allowControls = false,
            ICollection<char> allowedChars = null) {
            // The filter keeps a character when any enabled category or the explicit allowed set
            // matches it, so with every flag off and no allowedChars the result is empty.
            HashSet<char> charsSet = null;
            // Null and empty input are returned unchanged rather than converted.
            if (str == null || str.Length == 0) return str;
            if (allowedChars != null) {
                charsSet = new HashSet<char>(allowedChars);
            }

            // SECURITY: Only allow whitelisted characters - never blacklist!
            return new string(str.Where(c =>
                        (allowLetters && char.IsLetter(c)) ||
                        (allowNumbers && char.IsNumber(c)) ||
                        (allowPunctuation && char.IsPunctuation(c)) ||
                        (allowSeparators && char.IsSeparator(c)) ||
                        (allowSymbols && char.IsSymbol(c)) ||
                        (allowControls && char.IsControl(c)) ||
                        (charsSet != null && charsSet.Contains(c))).ToArray());
        }
        #endregion

        #region Encoding

        public static string Base64Encode(byte[] bytes) {
            return Convert.ToBase64String(bytes);
        }

        public static byte[] Base64Decode(string base64EncodedData) {
            return Convert.FromBase64String(base64EncodedData);
        }

        #endregion

        #region ZipUtils


        public static bool IsZipped(byte[] fileBytes) {
            // Checks the two-byte GZip header; note that a buffer of exactly two header bytes
            // still reports false because the test requires more than two bytes.
            return fileBytes.Length > 2 && fileBytes[0] == 0x1f && fileBytes[1] == 0x8b;
        }

        public static byte[] Zip(byte[] bytes) {
            using (var msi = new MemoryStream(bytes))
            using (var mso = new MemoryStream()) {
                // The GZip stream must be disposed before reading mso, because disposing it writes
                // the final block and trailer.
                using (var gs = new GZipStream(mso, CompressionMode.Compress)) {
                    msi.CopyTo(gs);
                }

                return mso.ToArray();
            }
        }

        public static byte[] Unzip(byte[] bytes) {
            using (var msi = new MemoryStream(bytes))
            using (var mso = new MemoryStream()) {
                using (var gs = new GZipStream(msi, CompressionMode.Decompress)) {
                    gs.CopyTo(mso);
                }

                return mso.ToArray();
            }
        }

        #endregion

        public static byte[] Serialize(object obj) {
            return BinarySerializer.Serialize(obj, BinarySerializationOptions.ForceRecursiveSerializationOfSupportedTypes | BinarySerializationOptions.RecursiveSerializationAsFallback);
        }

        public static T Deserialize<T>(byte[] data) {
            return BinarySerializer.Deserialize<T>(data, 0, BinarySerializationOptions.TryUseSurrogateSelectorForAnyType);
        }

        #region Encryption/Decryption


        #region Encryption

        /// <summary>
        /// Output layout is the 8-byte random salt followed by the AES ciphertext; Decrypt expects
        /// exactly this order.
        /// </summary>
        public static byte[] Encrypt(byte[] data, string secret) {
            using (var rng = RandomNumberGenerator.Create())
            using (var output = new MemoryStream(data.Length)) {
                using (var aes = Aes.Create()) {
                    // Salt
                    var salt = new byte[8];
                    rng.GetBytes(salt);

                    // Write salt to stream first
                    output.Write(salt, 0, 8);

                    // Derive key
                    using (var derived = new Rfc2898DeriveBytes(secret, salt, 100000)) {
                        // Key and IV both come from the same PBKDF2 stream, key first then IV, so
                        // swapping these two lines breaks decryption of existing data. With
                        // default AES sizes that is 32 key bytes then 16 IV bytes.
                        aes.Key = derived.GetBytes(aes.KeySize / 8);
                        aes.IV = derived.GetBytes(aes.BlockSize / 8);
                    }

                    // Encrypt
                    using (var crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write)) {
                        crypto.Write(data, 0, data.Length);
                        // FlushFinalBlock writes the padded last block; without it the ciphertext
                        // would be truncated.
                        crypto.FlushFinalBlock();
                    }

                    return output.ToArray();
                }
            }
        }


        #endregion

        #region Decryption

        public static byte[] Decrypt(byte[] encryptedData, string secret) {
            using (var input = new MemoryStream(encryptedData))
            using (var output = new MemoryStream(encryptedData.Length)) {
                using (var aes = Aes.Create()) {
                    // Read salt
                    byte[] salt = new byte[8];
                    // The salt is read first so the decrypting CryptoStream starts at the
                    // ciphertext right after it.
                    int bytesRead = input.Read(salt, 0, 8);
                    if (bytesRead != 8)
                        throw new CryptographicException("File too short — no salt.");

                    // Derive key
                    using (var derived = new Rfc2898DeriveBytes(secret, salt, 100000)) {
                        // Must derive in the same order and with the same iteration count as
                        // Encrypt, or the key and IV will not match.
                        aes.Key = derived.GetBytes(aes.KeySize / 8);
                        aes.IV = derived.GetBytes(aes.BlockSize / 8);
                    }

                    // Decrypt
                    using (var crypto = new CryptoStream(input, aes.CreateDecryptor(), CryptoStreamMode.Read)) {
                        crypto.CopyTo(output);
                    }

                    return output.ToArray();
                }
            }
        }

        #endregion

        #endregion


        #region Utility Methods

        /// <summary>
        /// Builds a JSON array of the exchangers, gzips it, Base64-encodes it and URL-encodes the
        /// result, since Base64 can contain '+', '/' and '='.
        /// </summary>
        public static string EncodeHesToBase64Url(params HeatExchanger[] heatExchangers) {
            var stringBuilder = new StringBuilder(8192);
            var hesBuilder = new StringBuilder(8192);
            stringBuilder.Append("http://localhost:55555/")
                .Append("?command=importHEs&base64Data=");
            hesBuilder.Append('[');

            foreach (var he in heatExchangers) {
                hesBuilder.Append(he.ToJsonString())
                    .Append($",");
            }

            // Each object is followed by a comma, so the trailing comma is overwritten by the
            // closing bracket; an empty input gets "[]".
            if (heatExchangers.Length != 0)
                hesBuilder[hesBuilder.Length - 1] = ']';
            else
                hesBuilder.Append(']');


            var urlEncodedString = WebUtility.UrlEncode(
                Utilities.Base64Encode(Utilities.Zip(Encoding.UTF8.GetBytes(hesBuilder.ToString()))));

            stringBuilder.Append(urlEncodedString);
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Sanitizes a file name or folder name string in a way the operating system can handle, too.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string SanitizePathPart(string value) {
            // Null, empty or whitespace-only names become "_" so a usable path segment is always
            // returned.
            if (string.IsNullOrWhiteSpace(value)) return "_";

            var invalid = Path.GetInvalidFileNameChars();
            var sb = new StringBuilder(value.Length);
            
            var cleaned = value.Trim();
            for (var i = 0; i < cleaned.Length; i++) {
                var ch = cleaned[i];
                sb.Append(invalid.Contains(ch) ? '_' : ch);
            }

            var removedMultiWhiteSpaces = sb.ToString();
            // Repeats until no double space remains; for example five spaces become one after
            // three passes.
            while (removedMultiWhiteSpaces.Contains("  ")) {
                removedMultiWhiteSpaces = removedMultiWhiteSpaces.Replace("  ", " ");
            }

            return string.IsNullOrWhiteSpace(removedMultiWhiteSpaces) ? "_" : removedMultiWhiteSpaces;
        }
        
        /// <summary>
        /// Custom ends are always shown in mm; ASME sizing gives inches with a quote mark except
        /// for expandable ends and return bends, which fall through to DN or mm.
        /// </summary>
        public static string FormatODWithUOM(ConnectionEndType type, ConnectionEndGroup group, DesignCode designCode, ProductNorm norm, double od, bool useFractionChars = true) {
            if (type == ConnectionEndType.CUSTOM)
                return od.ToString() + "mm CUSTOM";
            if (norm != null && group != ConnectionEndGroup.NONE) {
                if (norm.IsAsmeOnly || norm.IsAsme && designCode == DesignCode.ASME) {
                    if (type != ConnectionEndType.EXPANDABLE &&
                        group != ConnectionEndGroup.RETURNBEND)
                        return InchFormatter(od, useFractionChars) + '"';
                }

                if (group == ConnectionEndGroup.METRIC || type == ConnectionEndType.EXPANDABLE)
                    return "DN" + od.ToString();
                if (group == ConnectionEndGroup.NONE || group == ConnectionEndGroup.RETURNBEND)
                    return od.ToString() + "mm";

                return InchFormatter(od, useFractionChars);
            }

            return od.ToString() + "mm";
        }
        #endregion

        /// <summary>
        /// Gets a data reader over the customers information contained in the "CustomersData" array of the given json string.
        /// </summary>
        /// <param name="jsonCustomersData"></param>
        public static IDataReader GetCustomerDataReader(string jsonCustomersData) {
            //creating a json Object from the input json string
            var json = JObject.Parse(jsonCustomersData);
            
            //reading the customers rows from the json object
            var customersList = json["CustomersData"].ToObject<IEnumerable<IDictionary<string, object>>>();

            return new DictionaryDataReader(customersList);
        }

        
        public static int  CountBits(this int v)
        {
            int c = 0; 
            
            // Shifting as unsigned keeps the sign bit from refilling, so negative values
            // terminate; for example -1 gives 32.
            for (c = 0; v != 0; v = (int)((uint)v >> 1)) c += v & 1; 
            return c;
        }
        
        public static StringBuilder AppendAsJson(this StringBuilder builder, IEnumerable<(Type type, string key, object value)> keyValuePairs) {
            builder.Append('{');
            var isEmpty = true;
            foreach (var (_, key, value) in keyValuePairs) {
                builder.Append(JsonConvert.ToString(key)).Append(':').Append(JsonConvert.ToString(value)).Append(',');
                isEmpty = false;
            }
            // A trailing comma follows every pair, so it is replaced by the closing brace; an
            // empty sequence yields "{}".
            if (isEmpty)
                builder.Append('}');
            else
                builder[builder.Length - 1] = '}';
            return builder;
        }
        
        /// <summary>
        /// Returns distinct elements from a sequence by using the <paramref name="keySelector">default comparer</paramref> to compare values.
        /// </summary>
        /// <typeparam name="TSource">Type of values</typeparam>
        /// <param name="source">Source elements</param>
        /// <param name="keySelector">Predicate for selecting keys to match</param>
        public static IEnumerable<T> DistinctBy<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector) {
            var seenKeys = new HashSet<TKey>();
            foreach (var element in source) {
                // Keeps the first element for each key, in source order; evaluation is deferred
                // until enumeration.
                if (seenKeys.Add(keySelector(element))) yield return element;
            }
        }
        
        /// <summary>
        /// Returns the first element or the element when source is empty.
        /// </summary>
        /// <typeparam name="T">Type of values</typeparam>
        /// <param name="source">Source elements</param>
        /// <param name="alternate">Element replacement when source is empty</param>
        public static T FirstOr<T>(this IEnumerable<T> source, T alternate) {
            using (var enumerator = source.GetEnumerator()) {
                // Unlike FirstOrDefault this lets the caller choose the fallback, which also
                // covers a null first element.
                return enumerator.MoveNext() ? enumerator.Current : alternate;
            }
            
        }
        
        /// <summary>
        /// Returns the first element matching the predicate or the element when none matches.
        /// </summary>
        /// <typeparam name="T">Type of values</typeparam>
        /// <param name="source">Source elements</param>
        /// <param name="func">Predicate the returned element must satisfy</param>
        /// <param name="alternate">Element replacement when no element matches</param>
        public static T FirstOr<T>(this IEnumerable<T> source, Predicate<T> func, T alternate) {
            foreach (var value in source) {
                if (func(value)) return value;
            }

            return alternate;
        }

        /// <summary>
        /// Returns an element if it exists else returns an alternative
        /// </summary>
        /// <typeparam name="T">Type of values</typeparam>
        /// <param name="source">Source elements</param>
        /// <param name="value">Value to search</param>
        /// <param name="defaultValue">Alternative element when value does not exist in the source</param>
        /// <param name="equalityComparer">The equality comparer to compare values</param>
        public static T GetIfContains<T>(this IEnumerable<T> source, T value, T defaultValue, IEqualityComparer<T> equalityComparer = null) {
            return equalityComparer != null ? 
                (source.Contains(value, equalityComparer) ? value : defaultValue) :
                (source.Contains(value) ? value : defaultValue);
        }
        
        /// <summary>
        /// Returns only distinct results from map function
        /// </summary>
        /// <typeparam name="T">Type of values</typeparam>
        /// <typeparam name="TResult">Type of target values</typeparam>
        /// <param name="source">Source elements</param>
        /// <param name="func">An expression to map values</param>
        /// <param name="equalityComparer">The equality comparer to compare values</param>
        public static IEnumerable<TResult> SelectDistinct<T, TResult>(this IEnumerable<T> source, Func<T, TResult> func, IEqualityComparer<TResult> equalityComparer = null) {
            return equalityComparer != null ? source.Select(func).Distinct(equalityComparer) : source.Select(func).Distinct();
        }

        /// <summary>
        /// Returns only distinct results from flat map function
        /// </summary>
        /// <typeparam name="T">Type of values</typeparam>
        /// <typeparam name="TResult">Type of target values</typeparam>
        /// <param name="source">Source elements</param>
        /// <param name="func">An expression to project two sequences into one without repeated elements.</param>
        /// <param name="equalityComparer">The equality comparer to compare values</param>
        public static IEnumerable<TResult> SelectManyDistinct<T, TResult>(this IEnumerable<T> source, Func<T, IEnumerable<TResult>> func, IEqualityComparer<TResult> equalityComparer = null) {
            return equalityComparer != null ? source.SelectMany(func).Distinct(equalityComparer) : source.SelectMany(func).Distinct();
        }
    }
}
