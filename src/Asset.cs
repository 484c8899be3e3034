using System.IO;
using System.Text;

/// <summary>
/// Little-endian reader over one opened file: the game file, the graphics pack or the savegame.
/// A string is a short byte count followed by its UTF-8 bytes; a bool is one byte.
/// </summary>
public class Asset
{
	public Stream m_stream;
	public BinaryReader m_reader;

	public Asset(Stream stream)
	{
		m_stream = stream;
		m_reader = new BinaryReader(stream);
	}

	public int ReadShort()
	{
		return m_reader.ReadInt16();
	}

	public int ReadInt()
	{
		return m_reader.ReadInt32();
	}

	public int ReadByte()
	{
		return m_reader.ReadByte();
	}

	public bool ReadBool()
	{
		return m_reader.ReadByte() != 0;
	}

	public string ReadString()
	{
		int length = ReadShort();
		return Encoding.UTF8.GetString(m_reader.ReadBytes(length));
	}

	public byte[] ReadBytes(int count)
	{
		return m_reader.ReadBytes(count);
	}

	public void Seek(int offset)
	{
		m_stream.Seek(offset, SeekOrigin.Begin);
	}

	public void Close()
	{
		m_stream.Close();
	}
}
