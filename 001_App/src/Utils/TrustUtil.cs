/*
 * Checks the Authenticode signatures of a file through WinVerifyTrust and can also require a
 * signer certificate whose subject starts with one of the given names. The same check can be
 * applied to the executable of the client process on a named pipe. Verify first calls
 * WinVerifyTrust once to learn how many secondary signatures the file has. It then verifies each
 * signature in turn with a kept state, reads the signer certificates from that state and closes it
 * before the next pass. All native buffers are allocated with AllocHGlobal and released in a
 * finally block.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.InteropServices.ComTypes;
using System.IO.Pipes;

using PInvoke;


namespace App.Utils
{

    internal class TrustUtil
    {
        //https://github.com/Microsoft/WinObjC/blob/develop/deps/prebuilt/desktop/amd64/include/Security/CMSMsg.h        
        private struct CMSG_SIGNER_INFO
        {
            internal uint dwVersion;
            internal CRYPT_INTEGER_BLOB Issuer;
            internal CRYPT_INTEGER_BLOB SerialNumber;
            internal CRYPT_ALGORITHM_IDENTIFIER HashAlgorithm;
            internal CRYPT_ALGORITHM_IDENTIFIER HashEncryptionAlgorithm;
            internal CRYPT_INTEGER_BLOB EncryptedHash;
            internal CRYPT_ATTRIBUTES AuthAttrs;
            internal CRYPT_ATTRIBUTES UnauthAttrs;
        };

        /// <summary>
        /// Like the structs below, this mirrors a native Win32 layout. Fields are marshaled in
        /// declaration order, so their order and types must match the native struct.
        /// </summary>
        private struct CRYPT_ALGORITHM_IDENTIFIER
        {
            internal IntPtr pszObjId;
            internal CRYPT_INTEGER_BLOB Parameters;
        }

        private struct CRYPT_ATTRIBUTES
        {
            internal UInt32 cAttr;
            internal IntPtr rgAttr;
        }

        private struct CRYPT_INTEGER_BLOB
        {
            internal UInt32 cbData;
            internal IntPtr pbData;
        }

        private struct CRYPT_PROVIDER_CERT
        {
            internal UInt32 cbStruct;
            internal IntPtr pCert;
            internal bool fCommercial;
            internal bool fTrustedRoot;
            internal bool fSelfSigned;
            internal bool fTestCert;
            internal UInt32 dwRevokedReason;
            internal UInt32 dwConfidence;
            internal UInt32 dwError;
            internal IntPtr pTrustListContext;
            internal bool fTrustListSignerCert;
            internal IntPtr pCtlContext;
            internal UInt32 dwCtlError;
            internal bool fIsCyclic;
            internal IntPtr pChainElement;
        }

        private struct CRYPT_PROVIDER_DATA
        {
            internal uint cbStruct;
            internal IntPtr pWintrustData;
            internal bool fOpenedFile;
            internal IntPtr hWndParent;
            internal IntPtr pgActionID;
            internal IntPtr hProv;
            internal uint dwError;
            internal uint dwRegSecuritySettings;
            internal uint dwRegPolicySettings;
            internal IntPtr psPfns;
            internal uint cdwTrustStepErrors;
            internal IntPtr padwTrustStepErrors;
            internal uint chStores;
            internal IntPtr pahStores;
            internal uint dwEncoding;
            internal IntPtr hMsg;
            internal uint csSigners;
            internal IntPtr pasSigners;
            internal uint csProvPrivData;
            internal IntPtr pasProvPrivData;
            internal uint dwSubjectChoice;
            internal IntPtr pPDSip;
            internal IntPtr pszUsageOID;
            internal bool fRecallWithState;
            internal System.Runtime.InteropServices.ComTypes.FILETIME sftSystemTime;
            internal IntPtr pszCTLSignerUsageOID;
            internal uint dwProvFlags;
            internal uint dwFinalError;
            internal IntPtr pRequestUsage;
            internal uint dwTrustPubSettings;
            internal uint dwUIStateFlags;
        }

        private struct CRYPT_PROVIDER_SGNR
        {
            internal uint cbStruct;
            internal System.Runtime.InteropServices.ComTypes.FILETIME sftVerifyAsOf;
            internal uint csCertChain;
            internal IntPtr pasCertChain;
            internal uint dwSignerType;
            internal IntPtr psSigner;
            internal uint dwError;
            internal uint csCounterSigners;
            internal IntPtr pasCounterSigners;
            internal IntPtr pChainContext;
        };

        /// <summary>
        /// Passed to WinVerifyTrust by pointer. pFile and pSignatureSettings point into separately
        /// allocated native buffers, which must be written before each call.
        /// </summary>
        private struct WINTRUST_DATA
        {
            internal uint cbStruct;
            internal IntPtr pPolicyCallbackData;
            internal IntPtr pSIPClientData;
            internal uint dwUIChoice;
            internal uint fdwRevocationChecks;
            internal uint dwUnionChoice;
            internal IntPtr pFile;
            internal uint dwStateAction;
            internal IntPtr hWVTStateData;
            internal IntPtr pwszURLReference;
            // dwProvFlags, dwUIContext, and pSignatureSettings come from Wintrust.h
            internal uint dwProvFlags;
            internal uint dwUIContext;
            internal IntPtr pSignatureSettings;
        }

        private struct WINTRUST_FILE_INFO
        {
            internal uint cbStruct;
            internal IntPtr pcwszFilePath;
            internal IntPtr hFile;
            internal IntPtr pgKnownSubject;
        }

        private struct WINTRUST_SIGNATURE_SETTINGS
        {
            internal uint cbStruct;
            internal uint dwIndex;
            internal uint dwFlags;
            internal uint cSecondarySigs;
            internal uint dwVerifiedSigIndex;
            internal IntPtr pCryptoPolicy;
        };

        private const int SGNR_TYPE_TIMESTAMP = 16;
        private const int WTD_UI_NONE = 2;
        private const int WTD_CHOICE_FILE = 1;
        private const int WTD_REVOKE_NONE = 0;
        private const int WTD_REVOKE_WHOLECHAIN = 1;
        private const int WTD_STATEACTION_IGNORE = 0x00000000;
        private const int WTD_STATEACTION_VERIFY = 0x00000001;
        private const int WTD_STATEACTION_CLOSE = 0x00000002;
        private const int WTD_REVOCATION_CHECK_NONE = 0x00000010;
        private const int WTD_REVOCATION_CHECK_CHAIN = 0x00000040;
        private const int WTD_UICONTEXT_EXECUTE = 0x0;


        private const int WSS_VERIFY_SPECIFIC = 0x00000001;
        private const int WSS_GET_SECONDARY_SIG_COUNT = 0x00000002;

        [DllImport("wintrust.dll", PreserveSig = true, SetLastError = false)]
        private static extern int WinVerifyTrust(IntPtr hWind, IntPtr pgActionID, IntPtr pWinTrustData);

        [DllImport("wintrust.dll", PreserveSig = true, SetLastError = false)]
        private static extern IntPtr WTHelperProvDataFromStateData(IntPtr hStateData);

        [DllImport("wintrust.dll", PreserveSig = true, SetLastError = false)]
        private static extern IntPtr WTHelperGetProvSignerFromChain(IntPtr pProvData, uint idxSigner, bool fCounterSigner, uint idxCounterSigner);

        [DllImport("wintrust.dll", PreserveSig = true, SetLastError = false)]
        private static extern IntPtr WTHelperGetProvCertFromChain(IntPtr pSgnr, uint idxCert);

        //https://docs.microsoft.com/en-us/windows/win32/api/namedpipeapi/nf-namedpipeapi-getnamedpipeclientprocessid
        //https://docs.microsoft.com/en-us/windows/win32/api/handleapi/nf-handleapi-closehandle
        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool GetNamedPipeClientProcessId(IntPtr pPipe, out uint clientProcessId);

        /// <summary>
        /// ToByteArray yields the GUID in the same byte layout as a native GUID, so the bytes can
        /// be copied directly into the buffer passed as pgActionID.
        /// </summary>
        private static readonly byte[] WINTRUST_ACTION_GENERIC_VERIFY_V2 = new Guid("{00AAC56B-CD44-11d0-8CC2-00C04FC295EE}").ToByteArray();
        private static readonly Version MIN_VERSION = new Version(6, 2);

        /// <summary>
        /// Returns true only when WinVerifyTrust accepts at least one of the file's signatures and,
        /// if any non-empty names are given, that signature's signer certificate subject matches
        /// one of them.
        /// </summary>
        public static bool Verify(string path, HashSet<string> name)
        {
            if (string.IsNullOrEmpty(path))
            {
                Logger<TrustUtil>.E("invalid path", "Verify");
                return false;
            }

            // Systems older than version 6.2 are rejected before any native call is made.
            if (Environment.OSVersion.Version < MIN_VERSION)
            {
                Logger<TrustUtil>.E($"invalid OS version {Environment.OSVersion.Version}", "Verify");
                return false;
            }

            // Empty names are removed from the caller's own set. A set that is null or left empty
            // means any valid signature is enough.
            name?.RemoveWhere(p => string.IsNullOrEmpty(p));

            // Every pointer starts at zero so the finally block can free all of them even when an
            // allocation fails partway through, since FreeHGlobal ignores a zero pointer.
            IntPtr pWinTrustData = IntPtr.Zero, pFileName = IntPtr.Zero, pWinTrustFileInfo = IntPtr.Zero, pWinTrustSignatureSettings = IntPtr.Zero, pGUIDAction = IntPtr.Zero;
            bool ret = false;

            try
            {
                pWinTrustData = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WINTRUST_DATA)));
                // On Windows StringToHGlobalAuto produces a UTF-16 string, which matches the wide
                // path that pcwszFilePath expects.
                pFileName = Marshal.StringToHGlobalAuto(path);
                pWinTrustFileInfo = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WINTRUST_FILE_INFO)));
                pWinTrustSignatureSettings = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WINTRUST_SIGNATURE_SETTINGS)));
                pGUIDAction = Marshal.AllocHGlobal(WINTRUST_ACTION_GENERIC_VERIFY_V2.Length);

                WINTRUST_FILE_INFO fileInfo = new WINTRUST_FILE_INFO
                {
                    cbStruct = (uint)Marshal.SizeOf(typeof(WINTRUST_FILE_INFO)),
                    pcwszFilePath = pFileName,
                    hFile = IntPtr.Zero,
                    pgKnownSubject = IntPtr.Zero
                };

                // This first pass asks only for the count of secondary signatures, which
                // WinVerifyTrust writes back into cSecondarySigs.
                WINTRUST_SIGNATURE_SETTINGS signatureSettings = new WINTRUST_SIGNATURE_SETTINGS
                {
                    cbStruct = (uint)Marshal.SizeOf(typeof(WINTRUST_SIGNATURE_SETTINGS)),
                    dwIndex = 0,
                    dwFlags = WSS_GET_SECONDARY_SIG_COUNT,
                    cSecondarySigs = 0,
                    dwVerifiedSigIndex = 0,
                    pCryptoPolicy = IntPtr.Zero
                };

                // The first call uses no UI, no revocation checks and no kept state, so no state
                // handle needs closing afterwards.
                WINTRUST_DATA data = new WINTRUST_DATA
                {
                    cbStruct = (uint)Marshal.SizeOf(typeof(WINTRUST_DATA)),
                    pPolicyCallbackData = IntPtr.Zero,
                    pSIPClientData = IntPtr.Zero,
                    dwUIChoice = WTD_UI_NONE,
                    fdwRevocationChecks = WTD_REVOKE_NONE,
                    dwUnionChoice = WTD_CHOICE_FILE,
                    pFile = pWinTrustFileInfo,
                    dwStateAction = WTD_STATEACTION_IGNORE,
                    hWVTStateData = IntPtr.Zero,
                    pwszURLReference = IntPtr.Zero,
                    dwProvFlags = SGNR_TYPE_TIMESTAMP,
                    dwUIContext = WTD_UICONTEXT_EXECUTE,
                    pSignatureSettings = pWinTrustSignatureSettings
                };

                // fDeleteOld is false because the freshly allocated buffers hold no previous
                // structure to release.
                Marshal.StructureToPtr(fileInfo, data.pFile, false);
                Marshal.StructureToPtr(signatureSettings, data.pSignatureSettings, false);
                Marshal.StructureToPtr(data, pWinTrustData, false);
                Marshal.Copy(WINTRUST_ACTION_GENERIC_VERIFY_V2, 0, pGUIDAction, WINTRUST_ACTION_GENERIC_VERIFY_V2.Length);

                // A status of 0 means the file's signature was trusted.
                int lStatus = WinVerifyTrust(IntPtr.Zero, pGUIDAction, pWinTrustData);

                if (lStatus == 0)
                {
                    // The structures are read back from native memory so that the cSecondarySigs
                    // value filled in by the call becomes visible.
                    data = Marshal.PtrToStructure<WINTRUST_DATA>(pWinTrustData);
                    signatureSettings = Marshal.PtrToStructure<WINTRUST_SIGNATURE_SETTINGS>(data.pSignatureSettings);
                    // Index 0 is the primary signature and indexes 1 through cSecondarySigs are
                    // the secondary ones; for example, with 2 secondary signatures the loop tries
                    // 0, 1 and 2, and it stops early once ret becomes true.
                    for (uint index = 0; index < 1 + signatureSettings.cSecondarySigs && !ret; index++)
                    {
                        signatureSettings.dwIndex = index;
                        signatureSettings.dwFlags = WSS_VERIFY_SPECIFIC;
                        Marshal.StructureToPtr(signatureSettings, data.pSignatureSettings, true);

                        // Releases the state kept by the previous pass before a new verify. On the
                        // first pass the handle is zero and CloseState returns at once.
                        CloseState(pGUIDAction, pWinTrustData);
                        // The VERIFY action keeps provider state in hWVTStateData so the WTHelper
                        // calls below can read the signers. The handle is cleared first so the
                        // call starts fresh.
                        data.dwStateAction = WTD_STATEACTION_VERIFY;
                        data.hWVTStateData = IntPtr.Zero;
                        Marshal.StructureToPtr(data, pWinTrustData, true);
                        lStatus = WinVerifyTrust(IntPtr.Zero, pGUIDAction, pWinTrustData);

                        // A rejected signature is only logged at debug level, and the loop moves
                        // on to the next index.
                        if (lStatus != 0)
                        {
                            Logger<TrustUtil>.D($"WinTrustVerify ret={lStatus} for verifying PE certificate {index}/{1 + signatureSettings.cSecondarySigs}");
                            continue;
                        }

                        // With no names to match, the first signature that verifies decides the
                        // result.
                        if (name == null || name.Count == 0)
                        {
                            Logger<TrustUtil>.I($"PE verified with certificate {index}/{1 + signatureSettings.cSecondarySigs}");
                            ret = true;
                            break;
                        }

                        // The structure is read back to pick up the state handle that the VERIFY
                        // call stored.
                        data = Marshal.PtrToStructure<WINTRUST_DATA>(pWinTrustData);
                        IntPtr pProvData = WTHelperProvDataFromStateData(data.hWVTStateData);
                        CRYPT_PROVIDER_DATA provData = Marshal.PtrToStructure<CRYPT_PROVIDER_DATA>(pProvData);
                        for (uint i = 0; i < provData.csSigners && !ret; i++)
                        {
                            IntPtr pSgnr = WTHelperGetProvSignerFromChain(pProvData, i, false, 0);
                            IntPtr pCert = WTHelperGetProvCertFromChain(pSgnr, i);
                            CRYPT_PROVIDER_CERT provCert = Marshal.PtrToStructure<CRYPT_PROVIDER_CERT>(pCert);

                            // Only certificate entries with a non-zero cbStruct are turned into an
                            // X509Certificate2 and compared.
                            if (provCert.cbStruct > 0)
                            {
                                X509Certificate2 certificate = new X509Certificate2(provCert.pCert);
                                foreach (string n in name)
                                {
                                    // The break leaves only the name loop. Once ret is true, the
                                    // !ret test in both for loops ends them.
                                    if (MatchesSubject(certificate.SubjectName.Name, n))
                                    {
                                        ret = true;
                                        break;
                                    }
                                }
                            }
                        }
                        Logger<TrustUtil>.I($"PE verification result={ret}");
                    }
                    // Closes the state left by the last pass, whether the loop ended through break
                    // or through its condition.
                    CloseState(pGUIDAction, pWinTrustData);
                }
                else
                {
                    // If even the count pass fails, no signature is checked and the method returns
                    // false.
                    Logger<TrustUtil>.E($"WinTrustVerify ret={lStatus} for getting PE's certificate number", "Verify");
                }
            }
            finally
            {
                Marshal.FreeHGlobal(pWinTrustData);
                Marshal.FreeHGlobal(pWinTrustSignatureSettings);
                Marshal.FreeHGlobal(pWinTrustFileInfo);
                Marshal.FreeHGlobal(pFileName);
                Marshal.FreeHGlobal(pGUIDAction);
            }
            return ret;
        }

        /// <summary>
        /// Releases the provider state held in the WINTRUST_DATA buffer by calling WinVerifyTrust
        /// with the CLOSE action. It then stores a zero handle so a second call does nothing.
        /// </summary>
        private static void CloseState(IntPtr pGUIDAction, IntPtr pWinTrustData)
        {
            WINTRUST_DATA data = Marshal.PtrToStructure<WINTRUST_DATA>(pWinTrustData);
            if (data.hWVTStateData == IntPtr.Zero)
            {
                return;
            }
            data.dwStateAction = WTD_STATEACTION_CLOSE;
            Marshal.StructureToPtr(data, pWinTrustData, true);
            WinVerifyTrust(IntPtr.Zero, pGUIDAction, pWinTrustData);
            data.hWVTStateData = IntPtr.Zero;
            Marshal.StructureToPtr(data, pWinTrustData, true);
        }

        /// <summary>
        /// A single name is wrapped in a set. A null or empty name is removed inside Verify, which
        /// leaves a signature-only check.
        /// </summary>
        public static bool Verify(string path, string name)
        {
            return Verify(path, new HashSet<string> { name });
        }

        /// <summary>
        /// Ordinal prefix match against a distinguished name. With subject "CN=Foo, O=Bar",
        /// expected "CN=Foo" matches because the rest begins with a comma, while "CN=Fo" fails
        /// because the rest begins with "o". If expected itself ends with a comma, ignoring
        /// trailing spaces, any remainder is accepted.
        /// </summary>
        private static bool MatchesSubject(string subject, string expected)
        {
            if (subject == null || !subject.StartsWith(expected, StringComparison.Ordinal))
            {
                return false;
            }
            string rest = subject.Substring(expected.Length);
            return rest.Length == 0 || rest[0] == ',' || expected.TrimEnd().EndsWith(",", StringComparison.Ordinal);
        }

        /// <summary>
        /// Looks up the process ID of the pipe's client and verifies the file of that process's
        /// main module. Any exception while doing so, such as the process having exited or its
        /// module being unreadable, makes the result false.
        /// </summary>
        public static bool VerifyPipeClient(NamedPipeServerStream pipe, HashSet<string> name)
        {
            try
            {
                uint clientProcessId = 0;
                GetNamedPipeClientProcessId(pipe.SafePipeHandle.DangerousGetHandle(), out clientProcessId);
                return TrustUtil.Verify(Process.GetProcessById((int)clientProcessId).MainModule.FileName, name);
            }
            catch
            { }
            return false;
        }

        public static bool VerifyPipeClient(NamedPipeServerStream pipe, string name)
        {
            return VerifyPipeClient(pipe, new HashSet<string> { name });
        }
    }
}
