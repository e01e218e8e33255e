/*
 * Encrypts and decrypts byte arrays with DES in a single TransformFinalBlock call, using the given
 * key as both Key and IV.
 */
using System.Security;
using System.Security.Cryptography;

namespace Alleza.Tool
{
	public class AstCryptogram
	{
		public AstCryptogram()
		{
		}
		//--------------------------------------------------------
		// DES暗号化処理
		//--------------------------------------------------------
		public byte[] Encrypt(byte[] src, byte[] key)
		{
			// KeyとIVに同じ値を用いる
			DESCryptoServiceProvider DES=new DESCryptoServiceProvider();
			DES.Key=key;
			DES.IV=key;

			ICryptoTransform encryptor=DES.CreateEncryptor();
			// With the provider's default CBC mode and PKCS7 padding, the output rounds up to a
			// whole 8-byte block: 5 bytes become 8, and 8 bytes become 16.
			byte[] encrypted=encryptor.TransformFinalBlock(src , 0 , src.Length);

			encryptor.Dispose();
			return encrypted;
		}

		//--------------------------------------------------------
		// DES復号処理
		//--------------------------------------------------------
		public byte[] Decrypt(byte[] src, byte[] key)
		{
			DESCryptoServiceProvider DES=new DESCryptoServiceProvider();
			// Decrypt needs the same key that Encrypt used, because that key also sets the IV.
			DES.Key=key;
			DES.IV=key;

			ICryptoTransform decryptor=DES.CreateDecryptor();
			byte[] decrypted=decryptor.TransformFinalBlock(src , 0 , src.Length);

			decryptor.Dispose();
			return decrypted;

		}
	}
}
