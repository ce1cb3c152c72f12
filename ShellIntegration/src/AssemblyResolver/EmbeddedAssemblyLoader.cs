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
        private object assemblies;
        private static bool initialized;

        /// <summary>
        /// Hooks AssemblyResolve so that references the runtime cannot find are served from
        /// resources embedded in this assembly. The delegate keeps this instance alive for the life
        /// of the domain.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public EmbeddedAssemblyLoader()
        {
            AppDomain domain = (AppDomain)GetCurrentDomain();
            AddAssemblyResolve(domain, new ResolveEventHandler(OnAssemblyResolve));
        }


        /// <summary>
        /// The flag makes repeated calls add only one handler; without it, each call would
        /// subscribe another resolver.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void Initialize()
        {
            if (!EmbeddedAssemblyLoader.initialized)
            {
                EmbeddedAssemblyLoader.initialized = true;
                new EmbeddedAssemblyLoader();
            }
        }

        /// <summary>
        /// Returns null when no embedded copy exists, leaving the runtime to report the load
        /// failure as usual.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            // Resolution may run on several threads at once: the table is created once and its
            // writes are synchronized.
            if (assemblies == null)
                Interlocked.CompareExchange(ref assemblies, Hashtable.Synchronized(new Hashtable()), null);

            // Requests are keyed by the short name, so any version or culture of a name is served
            // by the same cached assembly.
            if (GetCachedValue(assemblies, GetShortName((string)TrimText(GetResolveName(args)))) == null)
            {
                try
                {
                    SetUseMachineKeyStore(true);
                    MD5 md5 = new MD5CryptoServiceProvider();

                    byte[] nameBytes = (byte[])GetEncodingBytes(GetUnicodeEncoding(),
                        GetShortName((string)TrimText(GetResolveName(args))));

                    // The resource name is the prefix plus Base64 of the MD5 of the UTF-16 short
                    // name. MD5 gives 16 bytes, which is always 24 Base64 characters ending in
                    // "==".
                    string filename = (string)ConcatStrings(Strings.Lookup.GetString(70),
                        ToBase64(ComputeHash2(md5, nameBytes)));

                    var stream = (Stream)GetManifestResourceStream(
                        GetTypeFromHandle(typeof(EmbeddedAssemblyLoader).TypeHandle).Assembly, filename);

                    if (stream != null)
                    {
                        try
                        {
                            var reader = new BinaryReader(stream);

                            SetStreamPosition(GetBaseStream(reader), 0L);
                            // The whole resource is read in one Read call, and the buffer is sized
                            // from the stream length.
                            byte[] fileBytes = new byte[GetStreamLength(stream)];
                            ReadBytes(reader, fileBytes, 0, fileBytes.Length);

                            CloseReader(reader);

                            var executingAssembly = (Assembly)LoadAssembly(fileBytes);
                            // The cache key comes from the loaded assembly's own name, not the
                            // requested one. If they differ, the lookup below misses and null is
                            // returned. Hashtable.Add throws on a duplicate key; the empty catch
                            // discards that.
                            AddToCache(assemblies,
                                GetShortName((string)TrimText(GetFullName(executingAssembly))),
                                executingAssembly);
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

            string fileName = "";
            string myKey = "";
            Assembly result = null;
            try
            {
                fileName = (string)TrimText(GetResolveName(args));
                myKey = GetShortName(fileName);

                // Runs whether or not loading succeeded, so a failed load simply yields null.
                if (GetCachedValue(assemblies, myKey) != null)
                {
                    result = (Assembly)GetCachedValue(assemblies, myKey);
                }
            }
            catch
            {
            }

            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetShortName(string sKey)
        {
            string shortName = (string)TrimText(sKey);

            int pos = IndexOfChar(shortName, ',');

            if (pos >= 0)
                shortName = (string)Substring2(shortName, 0, pos);

            return shortName;
        }


        // Wrappers for NoInlining calls
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCurrentDomain()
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
        internal static object TrimText(object name)
        {
            return ((string)name).Trim();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCachedValue(object dict, object dllname)
        {
            return ((Hashtable)dict)[dllname];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetUseMachineKeyStore(bool val)
        {
            RSACryptoServiceProvider.UseMachineKeyStore = val;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetUnicodeEncoding()
        {
            return Encoding.Unicode;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetEncodingBytes(object enc, object dllname)
        {
            return ((Encoding)enc).GetBytes((string)dllname);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ComputeHash2(object md5, object fileBytes)
        {
            return ((HashAlgorithm)md5).ComputeHash((byte[])fileBytes);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ToBase64(object bytes)
        {
            return Convert.ToBase64String((byte[])bytes);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatStrings(object first, object second)
        {
            return string.Concat((string)first, (string)second);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Type GetTypeFromHandle(RuntimeTypeHandle handle)
        {
            return Type.GetTypeFromHandle(handle);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetManifestResourceStream(object ass, object str)
        {
            return ((Assembly) ass).GetManifestResourceStream((string)str);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetBaseStream(object reader)
        {
            return ((BinaryReader)reader).BaseStream;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetStreamPosition(object stream, long val)
        {
            ((Stream)stream).Position = val;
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
        internal static object LoadAssembly(object bytes)
        {
            return Assembly.Load((byte[])bytes);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetFullName(object executingAssembly)
        {
            return ((Assembly)executingAssembly).FullName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddToCache(object dict, object fullName, object executingAssembly)
        {
            ((Hashtable)dict).Add(fullName, executingAssembly);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int IndexOfChar(object text, char value)
        {
            return ((string)text).IndexOf(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object Substring2(object text, int start, int length)
        {
            return ((string)text).Substring(start, length);
        }
    }
}
