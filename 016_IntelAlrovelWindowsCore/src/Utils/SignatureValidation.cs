using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using Intel.Alrovel.Utilities.Helper;

namespace Intel.Alrovel.Windows.Core.Utils
{
    public class SignatureValidation : ISignatureValidation
    {
        #region Structs

        internal struct WINTRUST_FILE_INFO : IDisposable
        {
            #region Attributes

            #region Public

            /// <summary>
            /// Size of the structure in bytes.
            /// </summary>
            public uint cbStruct;

            /// <summary>
            /// Full path of the file to verify.
            /// </summary>
            [MarshalAs(UnmanagedType.LPTStr)]
            public String pcwszFilePath;

            /// <summary>
            /// Optional handle to the open file.
            /// </summary>
            public IntPtr hFile;

            /// <summary>
            /// Optional pointer to the GUID of the subject type.
            /// </summary>
            public IntPtr pgKnownSubject;

            #endregion
            #endregion

            #region Constructors

            public WINTRUST_FILE_INFO(String fileName, Guid subject)
            {
                cbStruct = (uint)Marshal.SizeOf(typeof(WINTRUST_FILE_INFO));
                pcwszFilePath = fileName;

                if (subject != Guid.Empty)
                {
                    pgKnownSubject = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Guid)));
                    Marshal.StructureToPtr(subject, pgKnownSubject, true);
                }
                else
                {
                    pgKnownSubject = IntPtr.Zero;
                }

                hFile = IntPtr.Zero;
            }

            #endregion

            #region Public Methods

            public void Dispose()
            {
                if (pgKnownSubject != IntPtr.Zero)
                {
                    Marshal.DestroyStructure(pgKnownSubject, typeof(Guid));
                    Marshal.FreeHGlobal(pgKnownSubject);
                }
            }

            #endregion

        }

        internal struct WINTRUST_DATA : IDisposable
        {
            #region Attributes

            #region Private

            /// <summary>
            /// Size of the WINTRUST_DATA structure in bytes.
            /// </summary>
            private uint cbStruct;

            /// <summary>
            /// Specifies the WinVerifyTrust policy callback data.
            /// </summary>
            private IntPtr pPolicyCallbackData;

            /// <summary>
            /// Specifies SIP callback data.
            /// </summary>
            private IntPtr pSIPCallbackData;

            /// <summary>
            /// wintrust.h - an enum containing possible values for the dwUIChoice member of the WINTRUST_DATA structure
            /// http://msdn.microsoft.com/en-us/library/aa388200.aspx
            /// </summary>
            private UIChoice dwUIChoice;

            /// <summary>
            /// wintrust.h - an enum containing possible values for the fdwRevocationChecks member of the WINTRUST_DATA structure.
            /// http://msdn.microsoft.com/en-us/library/aa388200.aspx
            /// </summary>
            private RevocationCheck fdwRevocationChecks;

            /// <summary>
            /// wintrust.h - an enum containing possible values for the dwUnionChoice member of the WINTRUST_DATA structure.
            /// http://msdn.microsoft.com/en-us/library/aa388200.aspx
            /// </summary>
            private UnionChoice dwUnionChoice;

            /// <summary>
            /// Indicates structure the action data passed to the trust provider for an action is contained within. This member can be one of the UnionChoice values.
            /// </summary>
            private IntPtr pInfoStruct;

            /// <summary>
            /// wintrust.h - an enum containing possible values for the dwStateAction member of the WINTRUST_DATA structure.
            /// http://msdn.microsoft.com/en-us/library/aa388200.aspx
            /// </summary>
            private StateAction dwStateAction;

            /// <summary>
            /// Indicates the current verification state when taking the WTD_STATEACTION_VERIFY action.
            /// </summary>
            private IntPtr hWVTStateData;
            private IntPtr pwszURLReference;

            /// <summary>
            /// wintrust.h - an enum containing possible values for the dwProvFlags member of the WINTRUST_DATA structure.
            /// </summary>
            private TrustProviders dwProvFlags;

            /// <summary>
            /// wintrust.h - an enum containing possible values for the dwUIContext member of the WINTRUST_DATA structure.
            /// http://msdn.microsoft.com/en-us/library/aa388200.aspx
            /// </summary>
            private UIContext dwUIContext;

            #endregion
            #endregion

            #region Constructors

            internal WINTRUST_DATA(WINTRUST_FILE_INFO fileInfo)
            {
                cbStruct = (uint)Marshal.SizeOf(typeof(WINTRUST_DATA));
                pInfoStruct = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WINTRUST_FILE_INFO)));
                Marshal.StructureToPtr(fileInfo, pInfoStruct, false);
                dwUnionChoice = UnionChoice.File;

                pPolicyCallbackData = IntPtr.Zero;
                pSIPCallbackData = IntPtr.Zero;
                dwUIChoice = UIChoice.NoUI;
                fdwRevocationChecks = RevocationCheck.None;
                dwStateAction = StateAction.Ignore;
                hWVTStateData = IntPtr.Zero;
                pwszURLReference = IntPtr.Zero;
                dwProvFlags = TrustProviders.Safer;
                dwUIContext = UIContext.Execute;
            }

            #endregion

            #region Public Methods

            #region IDisposable Members

            public void Dispose()
            {
                if (dwUnionChoice == UnionChoice.File)
                {
                    WINTRUST_FILE_INFO info = new WINTRUST_FILE_INFO();
                    Marshal.PtrToStructure(pInfoStruct, info);
                    info.Dispose();
                    Marshal.DestroyStructure(pInfoStruct, typeof(WINTRUST_FILE_INFO));
                }

                Marshal.FreeHGlobal(pInfoStruct);
            }

            #endregion

            #endregion

        }

        #endregion

        #region Enums

        /// <summary>
        /// wintrust.h - an enum containing possible values for the dwUIChoice member of the WINTRUST_DATA structure.
        /// http://msdn.microsoft.com/en-us/library/aa388200.aspx
        /// </summary>
        private enum UIChoice
        {
            /// <summary>
            /// Indicates that the WinVerifyTrust will display all UI.
            /// </summary>
            All = 1,
            /// <summary>
            /// Indicates that no UI will be displayed.
            /// </summary>
            NoUI,
            /// <summary>
            /// Indicates that no negative UI will be displayed.
            /// </summary>
            NoBad,
            /// <summary>
            /// Indicates that no positive UI will be displayed.
            /// </summary>
            NoGood,
            /// <summary>
            /// No description provided on MSDN.
            /// </summary>
            None = 0,
        }

        /// <summary>
        /// wintrust.h - an enum containing possible values for the fdwRevocationChecks member of the WINTRUST_DATA structure.
        /// http://msdn.microsoft.com/en-us/library/aa388200.aspx
        /// </summary>
        private enum RevocationCheck
        {
            /// <summary>
            /// Indicates not to perform revocation checks.
            /// </summary>
            None = 0,
            /// <summary>
            /// Indicates to perform revocation checking on the entire certificate chain.
            /// </summary>
            WholeChain
        }

        /// <summary>
        /// wintrust.h - an enum containing possible values for the dwStateAction member of the WINTRUST_DATA structure.
        /// http://msdn.microsoft.com/en-us/library/aa388200.aspx
        /// </summary>
        private enum StateAction
        {
            /// <summary>
            /// Indicates the trust provider ignores the hWVTStateData member because no state data is being passed.
            /// </summary>
            Ignore = 0,
            /// <summary>
            /// Indicates that WinVerifyTrust allocates and initializes the WVTStateData structure. WVTStateData is an alias for WINTRUST_DATA.
            /// </summary>
            Verify,
            /// <summary>
            /// Indicates that WinVerifyTrust releases resources allocated by the WTD_STATEACTION_VERIFY state action for use during one or more calls to WinVerifyTrust with the hWVTStateData data member set to Close.
            /// </summary>
            Close,
            /// <summary>
            /// No description provided on MSDN.
            /// </summary>
            AutoCache,
            /// <summary>
            /// No description provided on MSDN.
            /// </summary>
            AutoCacheFlush
        }

        /// <summary>
        /// wintrust.h - an enum containing possible values for the dwUnionChoice member of the WINTRUST_DATA structure.
        /// http://msdn.microsoft.com/en-us/library/aa388200.aspx
        /// </summary>
        private enum UnionChoice
        {
            File = 1,
            Catalog,
            Blob,
            Signer,
            Cert,
            None = 0
        }

        /// <summary>
        /// wintrust.h - an enum containing possible values for the dwProvFlags member of the WINTRUST_DATA structure. 
        /// http://msdn.microsoft.com/en-us/library/aa388200.aspx
        /// </summary>
        [Flags]
        private enum TrustProviders
        {
            /// <summary>
            /// No description provided on MSDN.
            /// </summary>
            UseIE4Trust = 0x00000001,
            /// <summary>
            /// No description provided on MSDN.
            /// </summary>
            NoIE4Chain = 0x00000002,
            /// <summary>
            /// No description provided on MSDN.
            /// </summary>
            NoPolicyUsage = 0x00000004,
            /// <summary>
            /// No description provided on MSDN.
            /// </summary>
            RevocationCheckNone = 0x00000010,
            /// <summary>
            /// No description provided on MSDN.
            /// </summary>
            RevocationCheckEndCert = 0x00000020,
            /// <summary>
            /// No description provided on MSDN.
            /// </summary>
            RevocationCheckChain = 0x00000040,
            /// <summary>
            /// No description provided on MSDN.
            /// </summary>
            RevocationCheckChainExcludeRoot = 0x00000080,
            /// <summary>
            /// No description provided on MSDN.
            /// </summary>
            Safer = 0x00000100,
            /// <summary>
            /// No description provided on MSDN.
            /// </summary>
            HashOnly = 0x00000200,
            /// <summary>
            /// No description provided on MSDN.
            /// </summary>
            UseDefaultOSVersionCheck = 0x00000400,
            /// <summary>
            /// No description provided on MSDN.
            /// </summary>
            LifetimeSigning = 0x00000800,
            /// <summary>
            /// No description provided on MSDN.
            /// </summary>
            None = 0x00000000
        }

        /// <summary>
        /// wintrust.h - an enum containing possible values for the dwUIContext member of the WINTRUST_DATA structure.
        /// http://msdn.microsoft.com/en-us/library/aa388200.aspx
        /// </summary>
        private enum UIContext
        {
            Execute = 0,
            Install
        }

        #endregion

        #region Shared Structs

        private enum AllocationMethod
        {
            HGlobal,
            COTaskMember
        }

        private sealed class UnmanagedPtr : IDisposable
        {
            #region Constructor

            internal UnmanagedPtr(IntPtr ptr, AllocationMethod method)
            {
                this.memory_method = method;
                this.memory_ptr = ptr;
            }

            ~UnmanagedPtr()
            {
                if (memory_ptr != IntPtr.Zero)
                {
                    if (memory_method == AllocationMethod.HGlobal)
                    {
                        Marshal.FreeHGlobal(memory_ptr);
                    }
                    else if (memory_method == AllocationMethod.COTaskMember)
                    {
                        Marshal.FreeCoTaskMem(memory_ptr);
                    }
                    memory_ptr = IntPtr.Zero;
                }
            }

            #endregion
            #region Dispose

            public void Dispose()
            {
                if (memory_ptr != IntPtr.Zero)
                {
                    if (memory_method == AllocationMethod.HGlobal)
                    {
                        Marshal.FreeHGlobal(memory_ptr);
                    }
                    else if (memory_method == AllocationMethod.COTaskMember)
                    {
                        Marshal.FreeCoTaskMem(memory_ptr);
                    }
                    memory_ptr = IntPtr.Zero;
                }

                GC.SuppressFinalize(this);
            }

            #endregion
            #region Handle

            IntPtr memory_ptr;
            AllocationMethod memory_method;

            public static IntPtr ToIntPtr(UnmanagedPtr ptr)
            {
                if (ptr != null)
                {
                    return ptr.memory_ptr;
                }

                return IntPtr.Zero;
            }

            #endregion
        }

        #endregion

        #region Native Methods

        internal static class NativeMethods
        {
            [DllImport("Wintrust.dll", PreserveSig = true, SetLastError = false,
            EntryPoint = "WinVerifyTrust")]
            static internal extern uint WinVerifyTrust(IntPtr Handlewindow,
            IntPtr Provideractionid, IntPtr trustdata);
        }

        #endregion

        #region Public API Methods

        /// <summary>
        /// Check if the specified executable is signed with the Authenticode method and the signature is based on one
        /// of the local machine's certificates.
        /// </summary>
        /// <remarks>
        /// The function checks that the signature is valid (no file changes) and is based on a certificate listed in
        /// the machine's Trusted Publishers store.
        /// if operation is successful, the function also sets the certificateThumbprint output argument.
        /// </remarks>
        /// <param name="fileName">String containing the fully-qualified path of the file to check.</param>
        /// <param name="validCertificateThumbprints">Collection of string hashes of the certificates considered valid (for Client - only Intel certificates)</param>
        /// <returns>True if the file is properly signed with a valid certificate</returns>
        public static bool IsCertificateValid(string fileName, Collection<string> validCertificateThumbprints, out string certificateThumbprint)
        {
            bool bFinalReturn = false;
            certificateThumbprint = string.Empty;

            Guid winTrustActionGenericVerifyV2 = new Guid("{00AAC56B-CD44-11d0-8CC2-00C04FC295EE}");

            WINTRUST_FILE_INFO fileInfo = new WINTRUST_FILE_INFO(fileName, Guid.Empty);

            WINTRUST_DATA data = new WINTRUST_DATA(fileInfo);

            uint lStatus = 0x0;

            using (UnmanagedPtr guidPtr = new UnmanagedPtr(Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Guid))), AllocationMethod.HGlobal))
            using (UnmanagedPtr wvtDataPtr = new UnmanagedPtr(Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WINTRUST_DATA))), AllocationMethod.HGlobal))
            {
                // Make argument pointers.
                IntPtr pGuid = UnmanagedPtr.ToIntPtr(guidPtr);
                IntPtr pData = UnmanagedPtr.ToIntPtr(wvtDataPtr);

                // Copy managed variables to their unmanaged counterparts.
                Marshal.StructureToPtr(winTrustActionGenericVerifyV2, pGuid, true);
                Marshal.StructureToPtr(data, pData, true);

                // Call WinVerifyTrust passing data through the use of pointers.
                lStatus = NativeMethods.WinVerifyTrust(IntPtr.Zero, pGuid, pData);
                fileInfo.Dispose();
            }

            if (lStatus == 0)
            {
                X509Certificate2 cert = new X509Certificate2(fileName);
                if (cert != null)
                {
                    if (validCertificateThumbprints != null)
                    {
                        foreach (string thumbprint in validCertificateThumbprints)
                        {
                            if (cert.Thumbprint == thumbprint.ToUpper(CultureInfo.CurrentCulture))
                            {
                                certificateThumbprint = cert.Thumbprint;
                                bFinalReturn = true;
                                break;
                            }
                        }
                    }
                }
            }

            return bFinalReturn;
        }

        bool ISignatureValidation.IsCertificateValid(string fileName, Collection<string> validCertificateThumbprints, out string certificateThumbprint)
        {
            return IsCertificateValid(fileName, validCertificateThumbprints, out certificateThumbprint);
        }

        public X509Certificate2 GetCertificate(string fileName)
        {
            Guid winTrustActionGenericVerifyV2 = new Guid("{00AAC56B-CD44-11d0-8CC2-00C04FC295EE}");

            WINTRUST_FILE_INFO fileInfo = new WINTRUST_FILE_INFO(fileName, Guid.Empty);

            WINTRUST_DATA data = new WINTRUST_DATA(fileInfo);

            uint lStatus = 0x0;

            using (UnmanagedPtr guidPtr = new UnmanagedPtr(Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Guid))), AllocationMethod.HGlobal))
            using (UnmanagedPtr wvtDataPtr = new UnmanagedPtr(Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WINTRUST_DATA))), AllocationMethod.HGlobal))
            {
                // Make argument pointers.
                IntPtr pGuid = UnmanagedPtr.ToIntPtr(guidPtr);
                IntPtr pData = UnmanagedPtr.ToIntPtr(wvtDataPtr);

                // Copy managed variables to their unmanaged counterparts.
                Marshal.StructureToPtr(winTrustActionGenericVerifyV2, pGuid, true);
                Marshal.StructureToPtr(data, pData, true);

                // Call WinVerifyTrust passing data through the use of pointers.
                lStatus = NativeMethods.WinVerifyTrust(IntPtr.Zero, pGuid, pData);
                fileInfo.Dispose();
            }

            if (lStatus != 0)
            {
                return null;
            }

            try
            {
                X509Certificate2 cert = new X509Certificate2(fileName);
                return cert;
            }
            catch (System.Security.Cryptography.CryptographicException)
            {
                return null;
            }
        }

        #endregion
    }
}
