/*
 * Static helpers: block skin colours, the big-endian integer encoding the socket protocol uses,
 * frame-rate-independent lerps, position ordering, positive modulo, soft limiting and duration
 * text.
 */
using UnityEngine;
using System.Linq;

public class Util {

    /// <summary>
    /// Only ids 0 to 11 have a colour; any other id returns null.
    /// </summary>
    public static ColorGroup GetColorForBlockSkinId(int id) {
        switch (id) {
        case 0:
            return Colors.red;
        case 1:
            return Colors.red2;
        case 2:
            return Colors.pink;
        case 3:
            return Colors.pink2;
        case 4:
            return Colors.purple;
        case 5:
            return Colors.blue;
        case 6:
            return Colors.blue2;
        case 7:
            return Colors.green;
        case 8:
            return Colors.green2;
        case 9:
            return Colors.leaf;
        case 10:
            return Colors.yellow;
        case 11:
            return Colors.orange;
        default:
            return null;
        }
    }

	/// <summary>
	/// Big-endian encoding: IntToBytes(258, 2) gives {1, 2}. Bits above length × 8 are dropped.
	/// </summary>
	public static byte[] IntToBytes (int v, int length) {
		byte[] arr = new byte[length];
		for (int i = 0; i < length; i++) {
			byte b = (byte)(v & 0xFF);
			arr[length - i - 1] = b;
			v = (v - b) / 256;
		}
		return arr;
	}

	/// <summary>
	/// The first byte is the most significant: BytesToInt(1, 2) gives 258. With four bytes, a top
	/// byte of 128 or more gives a negative int.
	/// </summary>
	public static int BytesToInt (params byte[] bytes) {
		int total = 0;
		int shift = 0;
		for (int i = bytes.Length - 1; i >= 0; i--) {
			byte b = bytes[i];
			var newSum = (b & 0xFF) << shift;
			total |= newSum;
			shift += 8;
		}
		return total;
	}

	//http://www.gamedev.net/topic/547196-remove-framerate-dependency-from-a-lerp/
	public static float LerpT(float a, float b, float t) {
		// t is the share per 60 fps frame; the exponent counts elapsed frames. For example, t =
		// 0.1 at 30 fps gives an exponent of about 2, so u ≈ 1 - 0.81 = 0.19.
		float u = 1f - Mathf.Pow(1f - t, Time.deltaTime / 0.01666666f);
		return Mathf.Lerp(a, b, u);
	}

	public static Vector2 LerpT(Vector2 a, Vector2 b, float t) {
		Vector2 v;
		v.x = LerpT(a.x, b.x, t);
		v.y = LerpT(a.y, b.y, t);
		return v;
	}

	/// <summary>
	/// Leaves a with the smaller and b with the larger x and y of the two.
	/// </summary>
	public static void OrderTwoPos (ref Vector2 a, ref Vector2 b) {
		Vector2 min = new Vector2(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y));
		b = new Vector2(Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y));
		a = min;
	}

	public static int Mod (int x, int m) {
		// The result is never negative for a positive m: Mod(-1, 5) gives 4, where % alone gives
		// -1.
		return (x%m + m)%m;
	}

	public static float Mod (float x, float m) {
		return (x%m + m)%m;
	}

	public static float SmoothLimit(float v) {
		bool n = v < 0;
		if (n) {
			v *= -1;
		}
		// Maps any value into (-1, 1) with the sign kept: 1 gives 0.5, 2 gives 0.75.
		v = 1f - Mathf.Pow(2, -v);
		if (n) {
			v *= -1;
		}
		return v;
	}

	public static Vector2 SmoothLimit(Vector2 v) {
		v.x = SmoothLimit(v.x);
		v.y = SmoothLimit(v.y);
		return v;
	}

    /// <summary>
    /// Under an hour, the result is words: 61 gives "1 minute and 1 second". From an hour on, it is
    /// zero-padded: 3723 gives "01:02:03". Fractional seconds are printed as they are.
    /// </summary>
    public static string ParseTimeToString(float seconds) {
        float hours = Mathf.Floor(seconds / 3600f);
        float minutes = Mathf.Floor((seconds - hours * 3600f) / 60f);
        seconds = seconds - hours * 3600f - minutes * 60f;
        if (hours <= 0f) {
            string secondsSuffix = (seconds == 1f) ? string.Empty : "s";
            if (minutes <= 0f) {
                return "" + seconds + " second" + secondsSuffix;
            } else {
                string minutesSuffix = (minutes == 1f) ? string.Empty : "s";
                return "" + minutes + " minute" + minutesSuffix + " and " + seconds + " second" + secondsSuffix;
            }
        } else {
            string strhour = hours.ToString(), strmin = minutes.ToString(), strsec = seconds.ToString();
            if (hours < 10f) {
                strhour = "0" + hours.ToString();
            }
            if (minutes < 10f) {
                strmin = "0" + minutes.ToString();
            }
            if (seconds < 10f) {
                strsec = "0" + seconds.ToString();
            }
            return strhour + ':' + strmin + ':' + strsec;
        }
    }
}
