using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;

internal sealed class EmbeddedData
{
	private class ArrayStore
	{
		internal static readonly EmbeddedData.ArrayStore Instance;

		internal int[] Ints;

		internal long[] Longs;

		internal float[] Floats;

		internal double[] Doubles;

		private static readonly EmbeddedData.TextProvider resourceNameProvider;

		static ArrayStore()
		{
			resourceNameProvider = new EmbeddedData.TextProvider(EmbeddedData.DecodeText);
			Instance = new EmbeddedData.ArrayStore();
		}

		private ArrayStore()
		{
			Assembly assembly = Assembly.GetExecutingAssembly();
			Stream stream = n.gx(assembly.GetManifestResourceStream(resourceNameProvider.Invoke()));
			Load(stream);
		}

		private void Load(Stream stream)
		{
			BinaryReader reader = new BinaryReader(stream);

			int count = reader.ReadInt32() ^ 1433873723;
			if (count > 0)
			{
				Ints = new int[count];
				for (int index = count - 1; index >= 0; index--)
				{
					Ints[index] = reader.ReadInt32() ^ 326738991;
				}
			}

			count = reader.ReadInt32() ^ 44709336;
			if (count > 0)
			{
				Longs = new long[count];
				for (int index = count - 1; index >= 0; index--)
				{
					Longs[index] = reader.ReadInt64() ^ 126460207L;
				}
			}

			count = reader.ReadInt32() ^ 18812466;
			if (count > 0)
			{
				Floats = new float[count];
				for (int index = count - 1; index >= 0; index--)
				{
					byte[] bytes = reader.ReadBytes(4);
					bytes[0] = (byte)(bytes[0] ^ 24);
					Floats[index] = BitConverter.ToSingle(bytes, 0);
				}
			}

			count = reader.ReadInt32() ^ 1752090333;
			if (count > 0)
			{
				Doubles = new double[count];
				for (int index = count - 1; index >= 0; index--)
				{
					byte[] bytes = reader.ReadBytes(8);
					bytes[2] = (byte)(bytes[2] ^ 215);
					Doubles[index] = BitConverter.ToDouble(bytes, 0);
				}
			}
		}

		internal static Array Deserialize(byte[] data)
		{
			MemoryStream packed = new MemoryStream(data);
			BinaryFormatter binaryFormatter = new BinaryFormatter();
			MemoryStream memoryStream = n.gx(packed);
			try
			{
				return (Array)binaryFormatter.Deserialize(memoryStream);
			}
			finally
			{
				if (memoryStream != null)
				{
					((IDisposable)memoryStream).Dispose();
				}
			}
		}
	}

	private delegate string TextProvider();

	public static int GetInt(int A_0)
	{
		return EmbeddedData.ArrayStore.Instance.Ints[A_0];
	}

	public static long GetLong(int A_0)
	{
		return EmbeddedData.ArrayStore.Instance.Longs[A_0];
	}

	public static float GetFloat(int A_0)
	{
		return EmbeddedData.ArrayStore.Instance.Floats[A_0];
	}

	public static double GetDouble(int A_0)
	{
		return EmbeddedData.ArrayStore.Instance.Doubles[A_0];
	}

	public static Array Deserialize(byte[] A_0)
	{
		return EmbeddedData.ArrayStore.Deserialize(A_0);
	}

	public static string DecodeText()
	{
		char[] array = "".ToCharArray();
		int num = array.Length;
		while (--num >= 0)
		{
			array[num] = (char)(array[num] ^ 'q');
		}
		return new string(array);
	}
}
