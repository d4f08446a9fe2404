using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Threading;

internal sealed class AssemblyResolver
{
	private struct ResourceEntry
	{
		public long Offset;

		public int Size;

		public ResourceEntry(long A_0, int A_1)
		{
			this.Offset = A_0;
			this.Size = A_1;
		}
	}

	private delegate string KeyDecoder(int A_0);

	private static object syncRoot;

	private static int registered;

	private static Hashtable offsets;

	private static AssemblyResolver.KeyDecoder nameDecoder;

	static AssemblyResolver()
	{
		AssemblyResolver.syncRoot = new object();
		AssemblyResolver.nameDecoder = new AssemblyResolver.KeyDecoder(AssemblyResolver.DecodeName);
	}

	public static void Register()
	{
		if (AssemblyResolver.registered == 0)
		{
			try
			{
				Monitor.Enter(AssemblyResolver.syncRoot);
				if (AssemblyResolver.registered == 0)
				{
					AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(AssemblyResolver.OnAssemblyResolve);
					AssemblyResolver.registered = 1;
				}
			}
			finally
			{
				Monitor.Exit(AssemblyResolver.syncRoot);
			}
		}
	}

	public static string DecodeName(int A_0)
	{
		char[] array = "|uavB".ToCharArray();
		int num = array.Length;
		while (--num >= 0)
		{
			array[num] = (char)(array[num] ^ 137 ^ A_0);
		}
		return new string(array);
	}

	private static Assembly OnAssemblyResolve(object A_0, ResolveEventArgs A_1)
	{
		return AssemblyResolver.LoadAssembly(A_1.Name);
	}

	private static Assembly LoadAssembly(string A_0)
	{
		Monitor.Enter(AssemblyResolver.syncRoot);
		try
		{
			try
			{
				Stream stream = typeof(AssemblyResolver).Assembly.GetManifestResourceStream(AssemblyResolver.nameDecoder.Invoke(152));
				if (stream != null)
				{
					if (AssemblyResolver.offsets == null)
					{
						AssemblyResolver.ReadIndex(stream);
					}
					long num;
					if (AssemblyResolver.TryGetOffset(A_0, out num))
					{
						stream.Seek(num, SeekOrigin.Begin);
						BinaryReader binaryReader = new BinaryReader(stream);
						int num2 = binaryReader.ReadInt32() ^ 1774980927;
						byte[] array = new byte[num2];
						binaryReader.Read(array, 0, array.Length);
						array = n.gx(new MemoryStream(array)).ToArray();
						return Assembly.Load(array);
					}
				}
			}
			catch
			{
			}
		}
		finally
		{
			Monitor.Exit(AssemblyResolver.syncRoot);
		}
		return null;
	}

	private static bool TryGetOffset(string A_0, out long A_1)
	{
		A_1 = 0L;
		if (AssemblyResolver.offsets.ContainsKey(A_0))
		{
			A_1 = (long)AssemblyResolver.offsets[A_0];
			return true;
		}
		string[] array = A_0.Split(new char[]
		{
			','
		});
		if (array.Length != 1)
		{
			return false;
		}
		IEnumerator enumerator = AssemblyResolver.offsets.Keys.GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				string text = (string)enumerator.Current;
				string[] array2 = text.Split(new char[]
				{
					','
				});
				if (array2[0] == array[0])
				{
					A_1 = (long)AssemblyResolver.offsets[text];
					return true;
				}
			}
		}
		finally
		{
			IDisposable disposable = enumerator as IDisposable;
			if (disposable != null)
			{
				disposable.Dispose();
			}
		}
		return false;
	}

	private static void ReadIndex(Stream A_0)
	{
		BinaryReader binaryReader = new BinaryReader(A_0);
		long num = binaryReader.ReadInt64() ^ 1935578993L;
		A_0.Seek(num, SeekOrigin.Begin);
		int num2 = binaryReader.ReadInt32();
		AssemblyResolver.offsets = new Hashtable();
		for (int i = 0; i < num2; i++)
		{
			string a = binaryReader.ReadString();
			char[] array = new char[a.Length];
			for (int j = 0; j < array.Length; j++)
			{
				array[j] = (char)(a[j] ^ 3942);
			}
			long num3 = binaryReader.ReadInt64();
			AssemblyResolver.offsets[new string(array)] = num3;
		}
	}
}
