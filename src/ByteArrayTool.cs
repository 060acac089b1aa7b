/// <summary>
/// Gathers bytes written one at a time in an in-memory stream and hands them back as a single
/// array.
/// </summary>
public class ByteArrayTool
{
    private System.IO.MemoryStream stream;
    private System.IO.BinaryWriter writer;

    public ByteArrayTool()
    {
        stream = new System.IO.MemoryStream();
        writer = new System.IO.BinaryWriter(stream);
    }

    public void writeByte(byte value)
    {
        writer.Write(value);
            
    }

    public byte[] GetAllBytes()
    {
        byte[] data = new byte[stream.Length];
        // Rewinds first because writing leaves the position at the end; after the read it is at
        // the end again, so later writes still append.
        stream.Position = 0;
        stream.Read(data, 0, data.Length);
        return data;
    }
}
