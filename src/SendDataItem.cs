/*
 * Wraps one value to be sent (an int of a given byte length, a UTF-8 string, a bool stored as a
 * one-byte int, or ready-made bytes) and turns it into bytes on demand. The first ToBytes call
 * stores its result, so later calls return the same array. The skip flag lets a false bool be left
 * out of the outgoing message.
 */
using System;
using System.Text;

public class SendDataItem
{
	
	public enum Types {
		INT = 0,
		STRING = 1
	}
	private Types type;
	private int intValue;
	private string stringValue;
	private int intLength;
	public bool skip { // an item can skip inserting itself into the final byte array before being sent
		get;
		private set;
	}
	private byte[] byteCache; // if this is not null, ignore all other properties minus 'skip'

	// public functions
	
	public SendDataItem(int val, int length = 1) {
		type = Types.INT;
		intValue = val;
		intLength = length;
	}

	public SendDataItem(string str) {
		type = Types.STRING;
		stringValue = str;
	}

	public SendDataItem(bool val, bool skipIfFalse = false) {
		type = Types.INT;
		intValue = (val ? 1 : 0);
		intLength = 1;
		// Only a false value with skipIfFalse set is marked; true values are always written.
		if (skipIfFalse && !val) skip = true;
	}

    public SendDataItem(byte[] bytes) {
        byteCache = bytes;
    }

	public byte[] ToBytes() {
		byte[] bytes = null;
		// The raw-bytes constructor fills the cache directly, so type and the other fields are
		// never read for it.
		if (byteCache == null) {
			switch (type) {
				case Types.INT:
					bytes = Util.IntToBytes(intValue, intLength);
					break;
				case Types.STRING:
					try {
						bytes = System.Text.Encoding.UTF8.GetBytes(stringValue);
					} catch (System.Text.EncoderFallbackException) {
						Console.WriteLine("error converting string to bytes");
					}
					break;
			}
			// A failed string encoding gives an empty array rather than null.
			if (bytes == null) bytes = new byte[]{};
			byteCache = bytes;
		}
		return byteCache;
	}

	public override string ToString() {
		return "<SendDataItem " + type.ToString() + " " + intValue + " " + stringValue + ">";
	}
	
}
