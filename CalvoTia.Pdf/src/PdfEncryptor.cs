/*
 * Derives PDF encryption keys and password strings, encrypts object strings with RC4 or AES, and
 * signs byte ranges with a certificate. SetPasswordStrings fills Context.OwnerString,
 * Context.UserString and Context.EncKey, and it reads Context.FileId, so SetFileId has to run
 * before it for the id to enter the key. EncryptString later reads EncKey for every object.
 * Hashing uses an in-class MD5 (MdBegin, then MdPass per byte, then MdEnd, with MdTransform run
 * for each full 64-byte block). RC4 is also in-class, while AES goes through Windows CryptoAPI and
 * signing through SignedCms.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;

namespace CalvoTia.Pdf
{
	/// <summary>
	/// Keeps no key material in its own fields; keys and password strings live on Context.
	/// </summary>
	class PdfEncryptor : DrawingOperations
	{
		

		internal PdfEncryptor(PdfDocument Pdn):base(Pdn)
		{
			
		}

		/// <summary>
		/// ErrorCode and MsgDesc are written together by EncError.
		/// </summary>
		internal int    ErrorCode;
		/// <summary>
		/// Fixed 32-byte pad that fills out any password shorter than 32 characters, and that is
		/// hashed alone when building a 128-bit user string.
		/// </summary>
		private  byte[] PaddingStr = new byte [] 
					{0x28,0xBF,0x4E,0x5E,0x4E,0x75,0x8A,0x41,
					 0x64,0x00,0x4E,0x56,0xFF,0xFA,0x01,0x08,
					 0x2E,0x2E,0x00,0xB6,0xD0,0x68,0x3E,0x80,
					 0x2F,0x0C,0xA9,0xFE,0x64,0x53,0x69,0x7A};
		internal string MsgDesc = "";

		/// <summary>
		/// Narrows each char to its low byte and encrypts in a buffer 32 bytes longer than StrLen,
		/// so AES output fits. AES output is the 16-byte IV plus the text padded to the next block;
		/// for example, 20 bytes pad to 32 and then become 48 with the IV. The grown StrLen is
		/// copied back, so str must have room for it.
		/// </summary>
		internal void EncryptString(char[] str,ref int StrLen, int obj,uint rev)
		{
			byte [] dat = new byte[StrLen+32];
			int i;

			for(i = 0; i < StrLen; i++) dat[i] = (byte)str[i];
			EncryptString(dat,ref StrLen,obj,rev);
			for(i = 0; i < StrLen; i++) str[i] = (char)dat[i];
		}

		/// <summary>
		/// Per-object key: MD5 over the document key, the low three bytes of obj and the low two
		/// bytes of rev, both little-endian, plus four fixed bytes when AES is on. RC4 then uses 16
		/// hash bytes for keys of 16 or more, else 10, so a 5-byte document key gives a 10-byte
		/// object key.
		/// </summary>
		internal void EncryptString(byte[] str, ref int StrLen, int obj,uint rev)
		{
			byte[] key = new byte[16];

			Md5State md = MdBegin();
			int i;
			for (i = 0; i < Context.EncKeyLen; i++) MdPass(md,Context.EncKey[i]);
			MdPass(md,(byte)(obj       &0xFF));
			MdPass(md,(byte)((obj>> 8) &0xFF));
			MdPass(md,(byte)((obj>>16) &0xFF));
			MdPass(md,(byte)(rev       &0xFF));
			MdPass(md,(byte)((rev>> 8) &0xFF));
			if (Context.UseAes) 
			{
				MdPass(md,0x73);
				MdPass(md,0x41);
				MdPass(md,0x6C);
				MdPass(md,0x54);
			}
			MdEnd(md,key);
			if (Context.UseAes)
			{
				// AES encrypts in place and grows StrLen; a failure is raised as
				// CryptographicException rather than returned.
				if (!EncryptAes(str,ref StrLen,key, Context.EncKeyLen)) throw new CryptographicException("AES encryption failed");
			}
			else RC4(str,StrLen,key,Context.EncKeyLen >= 16 ? 16 : 10);
		}

		/// <summary>
		/// The owner string is computed first because GetUserStr hashes Context.OwnerString into
		/// the document key. Both calls use the original permission flags and a 16-byte file id.
		/// </summary>
		internal void SetPasswordStrings(string OwnPass, string UserPass)
		{
			GetOwnerStr(OwnPass,UserPass,Context.OwnerString,Context.UseAes,Context.EncKeyLen);
			GetUserStr(UserPass,Context.PermFlagsOrg,Context.OwnerString,Context.FileId,16,Context.UserString,Context.EncKey,Context.UseAes,Context.EncKeyLen);
		}

		/// <summary>
		/// Id is MD5 over the output file name's chars, narrowed to bytes, followed by the current
		/// tick count as decimal text, so it depends on both the name and the call time.
		/// </summary>
		internal void SetFileId()
		{
			Md5State md = MdBegin();
			int i;
			for (i = 0; i < Context.OutFile.Length;i++) MdPass(md,(byte)Context.OutFile[i]);
            string ticks = DateTime.Now.Ticks.ToString();
			for(i = 0; i < ticks.Length;i++) MdPass(md,(byte)ticks[i]);
			MdEnd(md,Context.FileId);
		}

		/// <summary>
		/// The MD5 of the padded owner password gives an RC4 key; an empty owner password falls
		/// back to the user password. For 128-bit keys that hash is rehashed 50 times. The key then
		/// encrypts the padded user password, and for 128-bit keys 19 more RC4 passes follow.
		/// </summary>
		internal void GetOwnerStr(string OwnPass, string UserPass,byte[] OwnStr,bool aes, int KeyLen)
		{
			byte[] seed = new byte[50];
			byte[] hash = new byte[16];
			byte[] key  = new byte[16];
			int i,j,k;

			if (OwnPass.Length == 0) OwnPass = UserPass;
			
			// Passwords are cut at 32 chars, each char narrowed to a byte. The pad fills the rest:
			// a 5-char password takes pad bytes 0 to 26 into seed[5..31].
			for (i = 0; i < OwnPass.Length && i < 32; i++) seed[i] = (byte)OwnPass[i];
			j = i;
			for (i = j; i < 32; i++) seed[i] = PaddingStr[i - j];

			Md5State md = MdBegin();
			for (i = 0; i < 32; i++) MdPass(md,seed[i]);
			MdEnd(md,hash);
			if (KeyLen >= 16)
			{
				// Each round hashes only the 16 bytes of the previous hash.
				for (i = 0; i < 50; i++)
				{
					md = MdBegin();
					for (k = 0; k < 16; k++) MdPass(md,hash[k]);
					MdEnd(md,hash);
				}
			}
			for (i = 0; i < UserPass.Length && i < 32; i++) seed[i] = (byte)UserPass[i];
			j = i;
			for (i = j; i < 32; i++) seed[i] = PaddingStr[i - j];
			
			// Encrypts the 32 padded user-password bytes in place with the first KeyLen bytes of
			// hash.
			RC4(seed,32,hash,KeyLen);
			if (KeyLen >= 16)
			{
				for(i = 0; i < 19; i++) 
				{
					// Round i XORs every key byte with i+1, so the passes use the values 1 through
					// 19.
					for (j = 0; j < KeyLen; j++) key[j] = (byte)(hash[j] ^ (byte)(i+1));
					RC4(seed,32,key,KeyLen);
				}
			}
			for ( i= 0;i < 32; i++) OwnStr[i] = seed[i];
		}

		/// <summary>
		/// MakeEncKey first writes the document key into key. For KeyLen of 16 or more, the string
		/// is MD5 of the pad plus the id, RC4-encrypted once with key and then 19 times with XORed
		/// keys. Otherwise it is the 32-byte pad RC4-encrypted once.
		/// </summary>
		internal void GetUserStr(string UserPass,uint PermVal,byte[] OwnStr,byte[]id,int IdLen, byte[] UserStr,byte[] key,bool aes, int KeyLen)
		{
			MakeEncKey(UserPass,PermVal,OwnStr,id,IdLen,key, aes,KeyLen);
			int i;
			if (KeyLen >= 16)
			{
				Md5State md;
				int j;
				byte[] key2 = new byte[16];
				md = MdBegin();
				for (i = 0; i < 32; i++) MdPass(md,PaddingStr[i]);
				for (i = 0; i <IdLen; i++) MdPass(md,id[i]);
				MdEnd(md,UserStr);
				RC4(UserStr,16,key,KeyLen);
				for(i = 0; i < 19; i++) 
				{
					for (j = 0; j < KeyLen; j++) key2[j] = (byte)(key[j] ^ (byte)(i+1));
					RC4(UserStr,16,key2,KeyLen);
				}
				// Only 16 bytes carry data; the rest is zeroed so the entry stays 32 bytes.
				for ( i= 16;i < 32; i++) UserStr[i] = 0;
			} 
			else 
			{
				for ( i = 0; i < 32; i++) UserStr[i] = PaddingStr[i];
				RC4(UserStr,32,key,KeyLen);
			}
		}

		/// <summary>
		/// Hashes the padded password, the 32-byte owner string, PermVal as four little-endian
		/// bytes and the first IdLen id bytes. It keeps the first KeyLen bytes of the result. For
		/// KeyLen of 16 or more, those bytes are rehashed 50 times first. For example, KeyLen 5
		/// simply copies hash[0..4].
		/// </summary>
		internal void MakeEncKey(string password,uint PermVal,byte[] OwnStr,byte[] id,int IdLen, byte[] key,bool aes, int KeyLen)
		{
			byte[] seed = new byte[50];
			byte[] hash = new byte[16];
			int i;
			int j;

			for (i = 0; i < password.Length && i < 32; i++) seed[i] = (byte)password[i];
			j = i;
			for (i = j; i < 32; i++) seed[i] = PaddingStr[i - j];

			
			Md5State md = MdBegin();
			for (i = 0; i < 32; i++) MdPass(md,seed[i]);
			for (i = 0; i < 32; i++) MdPass(md,OwnStr[i]);
			MdPass(md,(byte)(PermVal       &0xFF));
			MdPass(md,(byte)((PermVal >> 8 ) &0xFF));
			MdPass(md,(byte)((PermVal >> 16) &0xFF));
			MdPass(md,(byte)((PermVal >> 24) &0xFF));
			for (i =0; i < IdLen; i++) MdPass(md,id[i]);
			MdEnd(md,hash);
			if (KeyLen >= 16)
			{
				for (i = 0; i < 50; i++)
				{
					md = MdBegin();
					for (j = 0; j < KeyLen; j++) MdPass(md,hash[j]);
					MdEnd(md,hash);
				}
			}
			for (i = 0; i < KeyLen; i++) key[i] = hash[i];			
		}

		/// <summary>
		/// RC4: the key schedule cycles through the first KeyLen key bytes over 256 swaps, then
		/// XORs the keystream into the first TextLen bytes in place. The same call encrypts and
		/// decrypts. KeyLen 0 would divide by zero in key[i%KeyLen].
		/// </summary>
		internal void RC4(byte[] text,int TextLen,byte[] key,int KeyLen)
		{
			int [] x = new int[256];
			int i;
			for (i = 0;i < 256; i++) x[i] = i;
			int y = 0;
			for ( i = 0; i < 256; i++)
			{
				y = (y + x[i] + key[i%KeyLen]) % 256;
				int temp = x[i];
				x[i] = x[y];
				x[y] = temp;
			}
			y = 0;
			int j = 0;
			for (i = 0; i < TextLen; i++) 
			{
				j = (j + 1 )%256;
				y = (y + x[j])%256;
				int temp = x[j];
				x[j] = x[y];
				x[y] = temp;
				byte c = (byte) x[(x[j] + x[y])%256];
				text[i] ^= c;
			}
		}

		/// <summary>
		/// pos counts bytes in the current block; data holds that block as 16 little-endian words;
		/// buf holds the four chaining words; count holds the bit length as low and high words.
		/// </summary>
		internal class Md5State
		{
			internal int      pos;
			internal uint[]   buf   = new uint[4];
			internal uint[]   count = new uint[2];
			internal uint[]   data  = new uint[16];
		}

		/// <summary>
		/// Every hash starts from a fresh state holding the standard MD5 initial chaining values.
		/// </summary>
		internal Md5State MdBegin()
		{
			int i;
			Md5State md = new Md5State();
			md.buf[0] = 0x67452301;
			md.buf[1] = 0xefcdab89;
			md.buf[2] = 0x98badcfe;
			md.buf[3] = 0x10325476;
			md.count[0] = md.count[1] = 0;
			for (i = 0; i < 16; i++) md.data[i] = 0;
			md.pos = 0;
			return md;
		}

		/// <summary>
		/// Bytes are ORed into their slot, so data must be cleared after each transform. At 64
		/// bytes the block is transformed. The bit count grows by 8 per byte, carrying into
		/// count[1] when the low word wraps.
		/// </summary>
		private void MdPass(Md5State md,byte chr)
		{
			md.data[md.pos/4] |=  ((uint)chr) << ((md.pos%4)*8);
			md.pos++;
			if (md.pos >= 64)
			{
				MdTransform(md.buf,md.data);
				md.pos = 0;
				for (int i = 0; i < 16; i++) md.data[i] = 0;
			}
			uint t = md.count[0];
			md.count[0] += 8;
			if ((t&0xFFFFFFFF) > (md.count[0]&0xFFFFFFFF)) md.count[1]++;
		}

		/// <summary>
		/// Saves the bit count before padding, appends 0x80 and then zeros until pos is 56, then
		/// writes the saved count, which completes the block. For example, 32 hashed bytes put 0x80
		/// at pos 32, zeros up to 56, then a count of 256. If 0x80 lands past 56, the zeros roll
		/// into a new block. After this the state is spent.
		/// </summary>
		private void MdEnd(Md5State md, byte[] hash)
		{
			int i;
			uint[] count = new uint[2];
			for (i = 0; i < 2; i++) count[i] = md.count[i];
			MdPass(md, 128);
			while (md.pos != 56) MdPass(md,0);
			for (i = 0; i < 2; i++)
			{
				MdPass(md,(byte)(count[i]       &0xFF));
				MdPass(md,(byte)((count[i]>> 8) &0xFF));
				MdPass(md,(byte)((count[i]>>16) &0xFF));
				MdPass(md,(byte)((count[i]>>24) &0xFF));
			}
			for (i = 0; i < 4; i++)
			{
				hash[4*i  ] = (byte)(md.buf[i]       &0xFF);
				hash[4*i+1] = (byte)((md.buf[i]>> 8) &0xFF);
				hash[4*i+2] = (byte)((md.buf[i]>>16) &0xFF);
				hash[4*i+3] = (byte)((md.buf[i]>>24) &0xFF);
			}
		}

		/// <summary>
		/// The MD5 round functions. FuncG reuses FuncF with rotated arguments, giving (x &amp; z) |
		/// (y &amp; ~z).
		/// </summary>
		internal uint FuncF(uint x, uint y, uint z)
		{
			return (z ^ (x & (y ^ z)));
		}
		internal uint FuncG(uint x, uint y, uint z)
		{
			return FuncF(z,x,y);
		}
		internal uint FuncH(uint x, uint y, uint z)
		{
			return (x ^ y ^ z);
		}
		internal uint FuncI(uint x, uint y, uint z)
		{
			return (y ^ ( x | ~z));
		}
		/// <summary>
		/// One MD5 operation: add the round function and data (the round constant is already added
		/// in), rotate left by s, then add x. The four STEP variants differ only in their round
		/// function.
		/// </summary>
		internal void MD5STEP1(ref uint w,uint x, uint y, uint z,uint data,uint s)
		{
			w = w + (FuncF(x,y,z) + data);
			w = w << (int)s | ((w&0xFFFFFFFF) >> (32-(int)s));
			w = w + x;
		}
		internal void MD5STEP2(ref uint w,uint x, uint y, uint z,uint data,uint s)
		{
			w = w + (FuncG(x,y,z) + data);
			w = w << (int)s | ((w&0xFFFFFFFF) >> (32-(int)s));
			w = w + x;
		}
		internal void MD5STEP3(ref uint w,uint x, uint y, uint z,uint data,uint s)
		{
			w = w + (FuncH(x,y,z) + data);
			w = w << (int)s | ((w&0xFFFFFFFF) >> (32-(int)s));
			w = w + x;
		}
		internal void MD5STEP4(ref uint w,uint x, uint y, uint z,uint data,uint s)
		{
			w = w + (FuncI(x,y,z) + data);
			w = w << (int)s | ((w&0xFFFFFFFF) >> (32-(int)s));
			w = w + x;
		}

		/// <summary>
		/// Runs the 64 operations over one block, passing the word being updated by ref and
		/// rotating the roles of a, b, c and d. Adding the results into buf chains the state to the
		/// next block.
		/// </summary>
		private void MdTransform(uint[] buf, uint[] data)
		{
			uint a = buf[0];
			uint b = buf[1];
			uint c = buf[2];
			uint d = buf[3];
			MD5STEP1(ref a,b,c,d,data[ 0]+0xd76aa478, 7);
			MD5STEP1(ref d,a,b,c,data[ 1]+0xe8c7b756,12);
			MD5STEP1(ref c,d,a,b,data[ 2]+0x242070db,17);
			MD5STEP1(ref b,c,d,a,data[ 3]+0xc1bdceee,22);
			MD5STEP1(ref a,b,c,d,data[ 4]+0xf57c0faf, 7);
			MD5STEP1(ref d,a,b,c,data[ 5]+0x4787c62a,12);
			MD5STEP1(ref c,d,a,b,data[ 6]+0xa8304613,17);
			MD5STEP1(ref b,c,d,a,data[ 7]+0xfd469501,22);
			MD5STEP1(ref a,b,c,d,data[ 8]+0x698098d8, 7);
			MD5STEP1(ref d,a,b,c,data[ 9]+0x8b44f7af,12);
			MD5STEP1(ref c,d,a,b,data[10]+0xffff5bb1,17);
			MD5STEP1(ref b,c,d,a,data[11]+0x895cd7be,22);
			MD5STEP1(ref a,b,c,d,data[12]+0x6b901122, 7);
			MD5STEP1(ref d,a,b,c,data[13]+0xfd987193,12);
			MD5STEP1(ref c,d,a,b,data[14]+0xa679438e,17);
			MD5STEP1(ref b,c,d,a,data[15]+0x49b40821,22);
			
			MD5STEP2(ref a,b,c,d,data[ 1]+0xf61e2562, 5);
			MD5STEP2(ref d,a,b,c,data[ 6]+0xc040b340,9);
			MD5STEP2(ref c,d,a,b,data[11]+0x265e5a51,14);
			MD5STEP2(ref b,c,d,a,data[ 0]+0xe9b6c7aa,20);
			MD5STEP2(ref a,b,c,d,data[ 5]+0xd62f105d, 5);
			MD5STEP2(ref d,a,b,c,data[10]+0x02441453,9);
			MD5STEP2(ref c,d,a,b,data[15]+0xd8a1e681,14);
			MD5STEP2(ref b,c,d,a,data[ 4]+0xe7d3fbc8,20);
			MD5STEP2(ref a,b,c,d,data[ 9]+0x21e1cde6, 5);
			MD5STEP2(ref d,a,b,c,data[14]+0xc33707d6,9);
			MD5STEP2(ref c,d,a,b,data[ 3]+0xf4d50d87,14);
			MD5STEP2(ref b,c,d,a,data[ 8]+0x455a14ed,20);
			MD5STEP2(ref a,b,c,d,data[13]+0xa9e3e905,5);
			MD5STEP2(ref d,a,b,c,data[ 2]+0xfcefa3f8,9);
			MD5STEP2(ref c,d,a,b,data[ 7]+0x676f02d9,14);
			MD5STEP2(ref b,c,d,a,data[12]+0x8d2a4c8a,20);
			
			MD5STEP3(ref a,b,c,d,data[ 5]+0xfffa3942, 4);
			MD5STEP3(ref d,a,b,c,data[ 8]+0x8771f681,11);
			MD5STEP3(ref c,d,a,b,data[11]+0x6d9d6122,16);
			MD5STEP3(ref b,c,d,a,data[14]+0xfde5380c,23);
			MD5STEP3(ref a,b,c,d,data[ 1]+0xa4beea44, 4);
			MD5STEP3(ref d,a,b,c,data[ 4]+0x4bdecfa9,11);
			MD5STEP3(ref c,d,a,b,data[ 7]+0xf6bb4b60,16);
			MD5STEP3(ref b,c,d,a,data[10]+0xbebfbc70,23);
			MD5STEP3(ref a,b,c,d,data[13]+0x289b7ec6, 4);
			MD5STEP3(ref d,a,b,c,data[ 0]+0xeaa127fa,11);
			MD5STEP3(ref c,d,a,b,data[ 3]+0xd4ef3085,16);
			MD5STEP3(ref b,c,d,a,data[ 6]+0x04881d05,23);
			MD5STEP3(ref a,b,c,d,data[ 9]+0xd9d4d039, 4);
			MD5STEP3(ref d,a,b,c,data[12]+0xe6db99e5,11);
			MD5STEP3(ref c,d,a,b,data[15]+0x1fa27cf8,16);
			MD5STEP3(ref b,c,d,a,data[ 2]+0xc4ac5665,23);
			
			MD5STEP4(ref a,b,c,d,data[ 0]+0xf4292244, 6);
			MD5STEP4(ref d,a,b,c,data[ 7]+0x432aff97,10);
			MD5STEP4(ref c,d,a,b,data[14]+0xab9423a7,15);
			MD5STEP4(ref b,c,d,a,data[ 5]+0xfc93a039,21);
			MD5STEP4(ref a,b,c,d,data[12]+0x655b59c3, 6);
			MD5STEP4(ref d,a,b,c,data[ 3]+0x8f0ccc92,10);
			MD5STEP4(ref c,d,a,b,data[10]+0xffeff47d,15);
			MD5STEP4(ref b,c,d,a,data[ 1]+0x85845dd1,21);
			MD5STEP4(ref a,b,c,d,data[ 8]+0x6fa87e4f, 6);
			MD5STEP4(ref d,a,b,c,data[15]+0xfe2ce6e0,10);
			MD5STEP4(ref c,d,a,b,data[ 6]+0xa3014314,15);
			MD5STEP4(ref b,c,d,a,data[13]+0x4e0811a1,21);
			MD5STEP4(ref a,b,c,d,data[ 4]+0xf7537e82, 6);
			MD5STEP4(ref d,a,b,c,data[11]+0xbd3af235,10);
			MD5STEP4(ref c,d,a,b,data[ 2]+0x2ad7d2bb,15);
			MD5STEP4(ref b,c,d,a,data[ 9]+0xeb86d391,21);
			
			buf[0] += a;
			buf[1] += b;
			buf[2] += c;
			buf[3] += d;
		}

		#region aes
		/// <summary>
		/// Imports key as a plaintext AES-128 blob, reads the IV attached to that key, and encrypts
		/// a copy of the text as the final block, so it is padded. On success text holds the IV
		/// followed by the ciphertext. On failure text is left as it was and false is returned. The
		/// key and context are released in both cases.
		/// </summary>
		internal unsafe bool EncryptAes(byte[] text, ref int TextLen, byte[] key, int KeyLen)  // must be able to hold extra 32 bytes
		{
			byte []pVector;

			bool		ret	= false;
			IntPtr	 	hProv = IntPtr.Zero;			// crypt context
			IntPtr		hKey  = IntPtr.Zero;
			StrKeyData	KeyData         = new StrKeyData();
			KeyData.pkInfo.bType		= PLAINTEXTKEYBLOB;
			KeyData.pkInfo.bVersion		= CUR_BLOB_VERSION;
			KeyData.pkInfo.reserved		= 0;
			KeyData.pkInfo.aiKeyAlg		= CALG_AES_128;
			KeyData.len					= KeyLen;
			KeyData.KeyBytes =  key;
			int vecLen					= 16;
			// context startup
			bool ok = Win32.CryptAcquireContext(out hProv,IntPtr.Zero,IntPtr.Zero,PROV_RSA_AES,CRYPT_VERIFYCONTEXT);
			// If a verify-only context fails with a bad keyset, retries with a named container.
			if (!ok && Win32.GetLastError() == NTE_BAD_KEYSET)
				ok = Win32.CryptAcquireContext(out hProv,"tempcontainer",IntPtr.Zero,PROV_RSA_AES,0xF0000008);
			if (ok && hProv != IntPtr.Zero)
			{
				if(!Win32.CryptImportKey(hProv,ref KeyData,28,IntPtr.Zero,0,out hKey))
				{
					Context.OurPrintf("key retrieval error: ",hex((int)Win32.GetLastError()));
				}
				else if (hKey != IntPtr.Zero)
				{
					vecLen					= 16;
					pVector = new byte[vecLen];
					if (Win32.CryptGetKeyParam(hKey, KP_IV, pVector, ref vecLen, 0))
					{
						// The copy has 16 spare bytes for padding; CryptEncrypt writes the padded
						// length back into TextLen.
						byte[] temp = new byte[TextLen + 16 + 1];
						// encrypt pad text
						Array.Copy(text,0,temp,0,TextLen);
						if(!Win32.CryptEncrypt(hKey, IntPtr.Zero, true,0, temp, ref TextLen, TextLen + 16))
						{
							Context.OurPrintf("key retrieval error: ",hex((int)Win32.GetLastError()));
						}
						else
						{
							// The IV is written ahead of the ciphertext, which shifts the
							// ciphertext by 16 bytes.
							Array.Copy(pVector,0,text,0,16);
							Array.Copy(temp,0,text,16,TextLen); 
							TextLen += 16;
							ret	= true;
						}
					}
				}
			}
			if(hKey != IntPtr.Zero)
				Win32.CryptDestroyKey(hKey);
			if(hProv != IntPtr.Zero)
				Win32.CryptReleaseContext(hProv,0);
			return ret;
		}

		/// <summary>
		/// Predicts EncryptAes output: rounds len down to a multiple of 16, then adds one padding
		/// block and one IV block. For example, 20 gives 48 and 32 gives 64, since an exact
		/// multiple still gains a full padding block.
		/// </summary>
		internal int AesLen(int len)
		{
			if(Context.UseAes)
			{
				int rnd16		= len / 16;
				return (rnd16+2)*16;
			}
			else
				return len;
		}

 		#endregion	

		#region signing
		/// <summary>
		/// Stores the code and text, shows them in a message box and returns false, so a caller can
		/// write return EncError(...).
		/// </summary>
		private bool EncError(int msg,string desc)
		{
			this.ErrorCode = msg;
			this.MsgDesc   = desc;
			System.Windows.Forms.MessageBox.Show(MsgDesc,"",System.Windows.Forms.MessageBoxButtons.OK);
			return false;
		}

		/// <summary>
		/// Returns null with pOutSize 0 when no certificate matches. Otherwise it copies size1
		/// chars of pIn1 from off1 and, if pIn2 is set, size2 chars of pIn2 from off2, as low
		/// bytes. The SHA-1 of that buffer is signed as CMS content and returned encoded, with its
		/// length in pOutSize. A null pIn2 leaves size2 zero bytes at the end of the hashed buffer.
		/// </summary>
		internal byte[] HashAndSign(char[] pIn1, int off1, int size1, char[] pIn2, int off2, int size2,out int pOutSize,string CertName)
		{
			byte [] pBuf = null;
			byte [] pHash = null;
			byte [] pBytes = new byte[size1+size2];


			pOutSize	= 0;
			X509Certificate2 signerCert = GetSignerCert(CertName);
			if (signerCert == null)
				return null;
			int i;
			for (i = 0; i < size1; i++) pBytes[i] = (byte)pIn1[off1+i];
			if (pIn2 != null)
				for (i = 0; i < size2; i++) pBytes[size1+i] = (byte)pIn2[off2+i];
			// Hash pub data.
			SHA1 sha1 = new SHA1CryptoServiceProvider();
			pHash = sha1.ComputeHash(pBytes);
			if (pHash == null)
				return null;
			// Now that we have the bytes, sign it.
			ContentInfo info = new ContentInfo(pHash);
			SignedCms signedCms = new SignedCms(info);
			CmsSigner signer = new CmsSigner(signerCert);

			// SignedCms was built with attached content, so the encoded message carries the digest
			// itself.
			signedCms.ComputeSignature(signer);
			pBuf    = signedCms.Encode();
		
			if (pBuf != null)
				pOutSize = pBuf.Length;
			return pBuf;


		}

		/// <summary>
		/// Searches the current user's personal store for subject names containing CertName,
		/// invalid certificates included, and returns the first match or null.
		/// </summary>
		internal X509Certificate2 GetSignerCert(string CertName)
		{
			X509Store store = new X509Store(StoreName.My,StoreLocation.CurrentUser);
			store.Open(OpenFlags.ReadOnly);
			X509Certificate2Collection certs = store.Certificates.Find(X509FindType.FindBySubjectName,CertName,false);
			store.Close();
			if (certs.Count == 0)
				return null;
			else
				return certs[0];
		}

		#endregion signing
	}
}
