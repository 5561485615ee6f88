/*
 * Scrambles a string by XORing each character with a factor derived from a key, then writes each
 * result as two characters from a 64-character alphabet, one for each 4-bit half. DecryptAndBase64
 * replays the same sequence of factors to undo it. A single instance is created lazily, and its
 * reverse lookup table is built before Instance returns.
 */
using System.Text;

public class EncryptorDecryptor
{
	private const string DEFAULT_KEY = "DEFAULT_KEY_PLACEHOLDER";
	private const string ENCODE_BASE_64_TABLE = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";

	private int[] _decodeBase64Table;
	private EncryptorDecryptor() { }

	private static EncryptorDecryptor _instance = null;

	public static EncryptorDecryptor Instance
	{
		get
		{
			if( _instance == null)
			{
				_instance = new EncryptorDecryptor();
				_instance.init();
			}
			return _instance;
		}
	}

	private void init()
	{
		_decodeBase64Table = new int[256];

		int length = ENCODE_BASE_64_TABLE.Length;
		for( int i = 0; i < length; ++i )
		{
			char character = ENCODE_BASE_64_TABLE[i];
			// Characters outside the alphabet keep the default value 0, so they decode as index 0.
			_decodeBase64Table[ (int)character ] = i;
		}
	}
	
	public string EncryptAndBase64( string stringToEncrypt, string key )
	{
		string encryptAndBase64 = null;

		if( key == null )
		{
			key = DEFAULT_KEY;	
		}
		
		StringBuilder base64 = new StringBuilder(string.Empty);

			int keyLength = key.Length;
			
			int stringLength = stringToEncrypt.Length;

			int keyIndex = 0;
			
			char offsetRandom = '\0';
			const char magicNumber = (char)7;

			char randomSeed = '\u0001';

			int i;
			for( i = 0; i < stringLength; ++i )
			{
				
				// The factor stays below 128. With key character 'A' (65), seed 1 and offset 0 it
				// is 65. After each full pass over the key, the offset grows by 7 and the seed by
				// 1, so a repeating key gives different factors.
				char randomFactor = (char)((key[keyIndex] * randomSeed + offsetRandom) % 128);

				char encryptChar =  ( char )( stringToEncrypt[i] ^ randomFactor );

				// Each input character becomes two output characters: 'H' (72) XOR 65 gives 9,
				// written as index 0 then index 9, "AJ".
				base64.Append(ENCODE_BASE_64_TABLE[encryptChar >> 4]);
				base64.Append(ENCODE_BASE_64_TABLE[encryptChar & 0x0F ]);
				if( ++keyIndex >= keyLength )
				{
					keyIndex = 0;
					offsetRandom = (char)(offsetRandom + magicNumber);
					randomSeed++;
				}
			}

			encryptAndBase64 = base64.ToString();

		return encryptAndBase64;
	}
	
	public string DecryptAndBase64( string stringToDecrypt, string key )
	{
		string decryptAndBase64 = null;

		if( key == null )
		{
			key = DEFAULT_KEY;
		}

		StringBuilder decrypt = new StringBuilder(string.Empty);

			int keyLength = key.Length;

			// Characters are read in pairs; integer division drops an odd trailing character.
			int encodedLength = stringToDecrypt.Length/2;

			int keyIndex = 0;

			char offsetRandom = '\0';
			const char magicNumber = (char)7;

			char randomSeed = '\u0001';

			int i;
			for( i = 0; i < encodedLength; ++i )
			{
				char c0 = stringToDecrypt[2*i];
				char c1 = stringToDecrypt[2*i+1];

				char b0 = (char)( _decodeBase64Table[ (int)c0 ] << 4 );
				char b1 = (char)_decodeBase64Table[ (int)c1 ];
				
				// Rebuilds the XORed value from its high and low halves; the same factor sequence
				// then restores the original character.
				char decodedBase64Value = (char)( b0|b1 );

				char randomFactor = (char)((key[keyIndex] * randomSeed + offsetRandom) % 128);

				decrypt.Append((char)(decodedBase64Value ^ randomFactor));

				if( ++keyIndex >= keyLength )
				{
					keyIndex = 0;
					offsetRandom  = (char)(offsetRandom + magicNumber);
					randomSeed++;
				}
			}

			decryptAndBase64 =  decrypt.ToString();

		return decryptAndBase64;
	}

}
