/*
 * Loads assemblies stored as manifest resources of its own assembly when the runtime can't find
 * them by itself. Initialize creates one instance, and its constructor subscribes
 * OnAssemblyResolve to the current AppDomain's AssemblyResolve event. On each failed lookup the
 * handler cuts the requested name down to its short form and hashes that with MD5 over its UTF-16
 * bytes. It then Base64-encodes the hash, adds a looked-up prefix and opens the resource of that
 * name. A found image is loaded from bytes and cached in a synchronized Hashtable by short name,
 * so later requests for it skip the resource read; the small static wrappers each make one
 * framework call.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace AssemblyResolver
{
    internal partial class EmbeddedAssemblyLoader
    {
        /// <summary>
        /// Maps a short assembly name to its loaded Assembly; created lazily on the first resolve
        /// event, not in the constructor.
        /// </summary>
        private Hashtable assemblies;
        /// <summary>
        /// Set by the first Initialize call, so a later sequential call doesn't subscribe a second
        /// handler.
        /// </summary>
        private static bool initialized;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public EmbeddedAssemblyLoader()
        {
            AppDomain domain = GetCurrentDomain();
            // From here on the runtime calls OnAssemblyResolve whenever it can't locate an
            // assembly, and the delegate keeps this instance reachable.
            AddAssemblyResolve(domain, new ResolveEventHandler(OnAssemblyResolve));
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void Initialize()
        {
            if (!EmbeddedAssemblyLoader.initialized)
            {
                EmbeddedAssemblyLoader.initialized = true;
                new EmbeddedAssemblyLoader();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            // Resolution may run on several threads at once: the table is created once and its
            // writes are synchronized.
            if (assemblies == null)
                Interlocked.CompareExchange(ref assemblies, Hashtable.Synchronized(new Hashtable()), null);

            // Only a cache miss reads a resource; a name loaded earlier goes straight to the
            // lookup further down.
            if (GetCachedValue(assemblies, GetShortName(TrimText(GetResolveName(args)))) == null)
            {
                try
                {
                    // Sets a process-wide static of RSACryptoServiceProvider before the hash
                    // provider is created.
                    SetUseMachineKeyStore(true);
                    MD5 md5 = new MD5CryptoServiceProvider();

                    byte[] nameBytes = GetEncodingBytes(GetUnicodeEncoding(),
                        GetShortName(TrimText(GetResolveName(args))));

                    // The resource name is the looked-up prefix plus the 24-character Base64 form
                    // of the 16-byte MD5 digest; if no resource has that name the stream is null
                    // and nothing is loaded.
                    string resourceName = ConcatStrings(Strings.Lookup.GetString(70),
                        ToBase64(ComputeHash(md5, nameBytes)));

                    var stream = GetManifestResourceStream(
                        GetTypeFromHandle(typeof(EmbeddedAssemblyLoader).TypeHandle).Assembly, resourceName);

                    if (stream != null)
                    {
                        try
                        {
                            var reader = new BinaryReader(stream);

                            // Rewinds to the start so the buffer, sized from the full stream
                            // length, receives the whole image.
                            SetStreamPosition(GetBaseStream(reader), 0L);
                            byte[] fileBytes = new byte[GetStreamLength(stream)];
                            ReadBytes(reader, fileBytes, 0, fileBytes.Length);

                            // Closing the BinaryReader also closes the resource stream under it.
                            CloseReader(reader);

                            var loadedAssembly = LoadAssembly(fileBytes);
                            // The key is the short name taken from the loaded assembly's own
                            // FullName, not from the request, so if the two differ the lookup
                            // below misses and the handler returns null. Hashtable.Add throws on a
                            // key already present; the catch swallows it and the first entry
                            // stays.
                            AddToCache(assemblies,
                                GetShortName(TrimText(GetFullName(loadedAssembly))),
                                loadedAssembly);
                        }
                        catch
                        {
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            // Runs whether or not a load happened; any failure above or here leaves result null,
            // which tells the runtime this handler can't supply the assembly.
            string requestedName = "";
            string shortName = "";
            Assembly result = null;
            try
            {
                requestedName = TrimText(GetResolveName(args));
                shortName = GetShortName(requestedName);

                if (GetCachedValue(assemblies, shortName) != null)
                {
                    result = (Assembly)GetCachedValue(assemblies, shortName);
                }
            }
            catch
            {
            }

            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetShortName(string name)
        {
            string shortName = TrimText(name);

            int pos = IndexOfChar(shortName, ',');

            if (pos >= 0)
                shortName = Substring(shortName, 0, pos);

            return shortName;
        }


        // Wrappers for NoInlining calls
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static AppDomain GetCurrentDomain()
        {
            return AppDomain.CurrentDomain;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddAssemblyResolve(object domain, object handler)
        {
            ((AppDomain)domain).AssemblyResolve += (ResolveEventHandler)handler;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetResolveName(object args)
        {
            return ((ResolveEventArgs)args).Name;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string TrimText(object name)
        {
            return ((string)name).Trim();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCachedValue(object dict, object name)
        {
            return ((Hashtable)dict)[name];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetUseMachineKeyStore(bool value)
        {
            RSACryptoServiceProvider.UseMachineKeyStore = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetUnicodeEncoding()
        {
            return Encoding.Unicode;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static byte[] GetEncodingBytes(object encoding, object name)
        {
            return ((Encoding)encoding).GetBytes((string)name);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ComputeHash(object md5, object bytes)
        {
            return ((HashAlgorithm)md5).ComputeHash((byte[])bytes);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string ToBase64(object bytes)
        {
            return Convert.ToBase64String((byte[])bytes);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string ConcatStrings(object first, object second)
        {
            return string.Concat((string)first, (string)second);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Type GetTypeFromHandle(RuntimeTypeHandle handle)
        {
            return Type.GetTypeFromHandle(handle);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Stream GetManifestResourceStream(object assembly, object name)
        {
            return ((Assembly) assembly).GetManifestResourceStream((string)name);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetBaseStream(object reader)
        {
            return ((BinaryReader)reader).BaseStream;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetStreamPosition(object stream, long position)
        {
            ((Stream)stream).Position = position;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static long GetStreamLength(object stream)
        {
            return ((Stream)stream).Length;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int ReadBytes(object reader, object fileBytes, int offset, int count)
        {
            return ((BinaryReader)reader).Read((byte[])fileBytes, offset, count);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CloseReader(object reader)
        {
            ((BinaryReader)reader).Close();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Assembly LoadAssembly(object bytes)
        {
            return Assembly.Load((byte[])bytes);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetFullName(object assembly)
        {
            return ((Assembly)assembly).FullName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddToCache(object dict, object name, object assembly)
        {
            ((Hashtable)dict).Add(name, assembly);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int IndexOfChar(object text, char value)
        {
            return ((string)text).IndexOf(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string Substring(object text, int start, int length)
        {
            return ((string)text).Substring(start, length);
        }
    }
}
