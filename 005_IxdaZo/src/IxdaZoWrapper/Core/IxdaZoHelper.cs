using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using Android.OS;
using System.IO;
using Java.Security;
using Java.Security.Cert;
using Java.Security.Spec;

namespace IxdaZo
{
	public class IxdaZoHelper
	{
		/// <summary>
		/// Accepts IntPtr.Zero, which NativeUtf8FromString returns for a null string.
		/// </summary>
		public static void FreeNativeUtf8(IntPtr nativeUtf8)
		{
			if (nativeUtf8 == IntPtr.Zero)
				return;
			Marshal.FreeHGlobal(nativeUtf8);
		}

		/// <summary>
		/// Convert managed string to unmanaged allocated UTF-8 byte[]
		/// Please free ptr with FreeNativeUtf8
		/// </summary>
		/// <param name="managedString">managed string</param>
		/// <returns>unmanaged string ptr</returns>
		public static IntPtr NativeUtf8FromString(string managedString)
		{
            
			// A null string gives IntPtr.Zero, not a pointer to an empty string.
			if (managedString == null)
				return IntPtr.Zero;
			int len = Encoding.UTF8.GetByteCount(managedString);
			// The extra byte stays zero and terminates the string; "héllo" needs 6 bytes, so 7 are
			// allocated.
			byte[] buffer = new byte[len + 1];
			Encoding.UTF8.GetBytes(managedString, 0, managedString.Length, buffer, 0);
			// Memory comes from AllocHGlobal and must be released once with FreeNativeUtf8.
			IntPtr nativeUtf8 = Marshal.AllocHGlobal(buffer.Length);
			Marshal.Copy(buffer, 0, nativeUtf8, buffer.Length);
			return nativeUtf8;
		}

        /// <summary>
        /// convert IntPtr to string
        /// </summary>
        /// <param name="nativeUtf8"> IntPtr object</param>
        /// <returns>managed string</returns>
        public static string StringFromNativeUtf8(IntPtr nativeUtf8)
		{
			// A null pointer gives an empty string, so null and "" cannot be told apart.
			if (nativeUtf8 == IntPtr.Zero)
				return string.Empty;
			// The memory must end with a zero byte, or this scan runs past the buffer.
			int len = 0;
			while (Marshal.ReadByte(nativeUtf8, len) != 0) ++len;
			byte[] buffer = new byte[len];
			Marshal.Copy(nativeUtf8, buffer, 0, buffer.Length);
			return Encoding.UTF8.GetString(buffer);
		}


		/// <summary>
		/// Validates the certificate chain passed by the native library against the trusted roots
		/// </summary>
		/// <param name="pStack">pointer to the native chain verification arguments</param>
		/// <returns>the verification result</returns>
		internal static SslChainVerifyResponse ValidateSslStack(IntPtr pStack)
		{
			// Walks the native certificate list, validating a growing chain. Returns Trusted as
			// soon as one validates, otherwise the result of the last attempt.
			var sslChain = (CallbackArgsSslChainVerify)Marshal.PtrToStructure(pStack, typeof(CallbackArgsSslChainVerify));
			SslChainVerifyResponse returnCode = SslChainVerifyResponse.Fail;
			KeyStore keyStore = KeyStore.GetInstance("AndroidCAStore");
			// Uses the device's CA store as the PKIX trust anchors.
			keyStore.Load((KeyStore.ILoadStoreParameter)null);
			//Initilise a new CertPathValidator
			CertPathValidator certPathValidator = CertPathValidator.GetInstance(CertPathValidator.DefaultType);
			PKIXParameters pkixParameters = new PKIXParameters(keyStore);
			// No revocation lookup is made.
			pkixParameters.RevocationEnabled = false;
			var certificates = new List<Certificate>();
			CertificateFactory certificateFactory = CertificateFactory.GetInstance("X.509");
			//Now we iterate over every certificate in the chain and add them to our List<Certificate>
			var chain = sslChain.firstItem;
			// An empty list skips the loop and returns Fail.
			while (chain != IntPtr.Zero)
			{
				var item = (CallbackArgsSslChainItem)Marshal.PtrToStructure(chain, typeof(CallbackArgsSslChainItem));
				var buffer = new byte[item.Size];
				Marshal.Copy(item.CertificateDer, buffer, 0, (int)item.Size);
				var istream = new MemoryStream(buffer);
				X509Certificate cert = (X509Certificate)certificateFactory.GenerateCertificate(istream);
				//We add the previlouse certificates to our collection, this is done in case of the server not delivering the entire chain
				certificates.Add(cert);
				//We generate a new certificate path and validate it
				CertPath path = certificateFactory.GenerateCertPath(certificates);
				try
				{
					//I can't actually check the certPathValidatorResult as the validate method will allways throw an exception if it fails
					var certPathValidatorResult = certPathValidator.Validate(path, pkixParameters);
					if (certPathValidatorResult != null)
					{
						if (certPathValidatorResult is PKIXCertPathValidatorResult pkixResult)
						{
							var ta = pkixResult.TrustAnchor;
							//It validated! return a positive response
							returnCode = SslChainVerifyResponse.Trusted;
							break;
						}
					}
				}
				catch (CertPathValidatorException ex)
				{
					//An error occured, let's see what it was
					//From API24 and up we should use the Reason field to find out the status of the root certificate - we can't check the trust anchor certificate as that failed
					if (Build.VERSION.SdkInt >= BuildVersionCodes.N)
					{
						// Reason is only read on API 24 and above.
						if (ex.Reason == PKIXReason.NoTrustAnchor)
						{
							//When the reason is NoTrustAnchor the chain built up to a non self-signed (We only get as far as the root certificate provided)
							returnCode = SslChainVerifyResponse.UntrustedRoot;
						}
						else if (ex.Reason == CertPathValidatorException.BasicReason.Revoked || ex.Reason == CertPathValidatorException.BasicReason.UndeterminedRevocationStatus)
						{
							//Certificate validation returned Revoked or Undetermined (we treat that as revoked)
							returnCode = SslChainVerifyResponse.Revoked;
						}
						else if (ex.Reason == CertPathValidatorException.BasicReason.Expired)
						{
							//The certificate has expired
							returnCode = SslChainVerifyResponse.Expired;
						}
						else if (ex.Reason == CertPathValidatorException.BasicReason.NotYetValid)
						{
							//The certificate is not yet valid
							returnCode = SslChainVerifyResponse.NotYetValid;
						}
						else
						{
							//Any other invalid reason
							returnCode = SslChainVerifyResponse.Untrusted;
						}
					}
					else
					{
						//The pre API24 equivalent of the above
						returnCode = SslChainVerifyResponse.Untrusted;
					}
				}
				catch (Exception)
				{
					// Any other error, such as an unparsable certificate, records Fail and the
					// loop still tries the next certificate.
					returnCode = SslChainVerifyResponse.Fail;
				}
				//We didn't successfull validate the chain, but we have a next certificate in the chain - let's give this a go....
				chain = item.nextItem;
			}
			// Only the last attempt decides the result when nothing validated.
			return returnCode;
		}
	}
        
}
