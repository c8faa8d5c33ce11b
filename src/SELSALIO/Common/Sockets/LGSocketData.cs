namespace SELSALIO.Common.Sockets
{
  public class LGSocketData
  {
	public byte[] m_data;
	
	public object m_object;

	public LGSocketData()
	{
	  m_data = null;
	}
	
	/// <summary>
	/// Copies the first length bytes; with end, a 0 byte is appended. Example: length 3 with end
	/// gives 4 bytes, the last 0. Returns false for null data or length below 1.
	/// </summary>
	public virtual bool load(byte[] data, int length, bool end) // essa função é chamada para criar o pack
	{
	  if (length < 1 || data == null)
	  {
		return false;
	  }
	  int size = end? length + 1 : length; // Verify if the end must add 1 to size	
	  m_data = new byte[size];
	  
	  for (int i = 0; i < length; ++i)
	  {
		  m_data[i] = data[i];
	  }
	  
	  if (end)
		  m_data[length] = 0;
	  
	  return m_data != null;
	}
	
	/// <summary>
	/// Always appends a 0 terminator; an empty array yields a single 0 byte.
	/// </summary>
	public virtual bool loadBytes(byte[] data) // essa função é chamada para criar o pack
	{
	  if (data == null)
	  {
		return false;
	  }
	  
	  int size = data.Length + 1;
	  m_data = new byte[size];
	  
	  for (int i = 0; i < data.Length; ++i)
	  {
		  m_data[i] = data[i];
	  }
	  m_data[data.Length] = 0;
	  
	  return m_data != null;
	}
	
	public virtual bool complete()
	{
	  return m_data != null;
	}
  }
}
