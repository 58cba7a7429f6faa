/*
 * Grants one named right or privilege to a Windows account on the local machine through the LSA
 * policy API. SetRight resolves the account name to a SID with two LookupAccountName calls, opens
 * the local policy object with a wide access mask, and adds the right with LsaAddAccountRights.
 * NTSTATUS results are converted to Win32 error codes, and any nonzero code is thrown as an
 * exception whose message carries that number.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace AutomationMachine.Data
{
   public class LsaWrapper
    {
        /// <summary>
        /// Returns an NTSTATUS value rather than a Win32 error, which is why every result is passed
        /// through LsaNtStatusToWinError.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "LsaOpenPolicy")]
        static extern UInt32 LsaOpenPolicy(
   ref LSA_UNICODE_STRING SystemName,
   ref LSA_OBJECT_ATTRIBUTES ObjectAttributes,
   Int32 DesiredAccess,
   out IntPtr PolicyHandle);

        [DllImport("advapi32.dll", SetLastError = true, PreserveSig = true)]
        static extern UInt32 LsaAddAccountRights(
        IntPtr PolicyHandle,
        IntPtr AccountSid,
        LSA_UNICODE_STRING[] UserRights,
        UInt32 CountOfRights
        );

        [DllImport("advapi32")]
        public static extern void FreeSid(IntPtr pSid);

        /// <summary>
        /// CharSet.Auto marshals the strings as UTF-16 on Windows, so the wide variant of the
        /// function is the one that is called.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Auto,
                                SetLastError = true)]
        static extern bool LookupAccountName(
               string lpSystemName, string lpAccountName,
               IntPtr psid,
               ref int cbsid,
               StringBuilder domainName, ref int cbdomainLength, ref int use);

        [DllImport("advapi32.dll")]
        static extern bool IsValidSid(IntPtr pSid);

        [DllImport("advapi32.dll")]
        static extern long LsaClose(IntPtr ObjectHandle);

        [DllImport("kernel32.dll")]
        static extern Int32 GetLastError();

        [DllImport("advapi32.dll")]
        static extern UInt32 LsaNtStatusToWinError(UInt32 status);

        public long SetRight(String accountName, String privilegeName)
        {
            long winErrorCode;
            IntPtr sid = IntPtr.Zero;
            int cbSid = 0;
            StringBuilder domainName = new StringBuilder();
            int cbdomainLength = 0;
            int use = 0;

            // First, retrieve the required buffer sizes.
            LookupAccountName(String.Empty, accountName, sid, ref cbSid,
                    domainName, ref cbdomainLength, ref use);

            // The sizing call above passes zero sizes and a null SID, so it fails while filling
            // cbSid and cbdomainLength with the sizes needed. The second call then gets buffers of
            // exactly those sizes.
            domainName = new StringBuilder(cbdomainLength);
            // Unmanaged memory that is released only at the end. Any throw before that point
            // leaves it allocated.
            sid = Marshal.AllocHGlobal(cbSid);

            if (!LookupAccountName(String.Empty, accountName, sid, ref cbSid,
                    domainName, ref cbdomainLength, ref use))
            {
                winErrorCode = Marshal.GetLastWin32Error();
                throw new Exception("LookupAccountName failed: " + winErrorCode);
            }

            // This is left at its defaults, with zero lengths and a null buffer, so no remote
            // system name is passed to LsaOpenPolicy.
            LSA_UNICODE_STRING systemName = new LSA_UNICODE_STRING();

            // The thirteen flags are bits 0 through 12, so the mask is 0x1FFF (8191). The policy
            // must be opened with rights such as POLICY_CREATE_ACCOUNT and POLICY_LOOKUP_NAMES for
            // the add to succeed.
            const int LSA_ALL_ACCESS = (int)
                (LSA_AccessPolicy.POLICY_VIEW_LOCAL_INFORMATION |
                LSA_AccessPolicy.POLICY_VIEW_AUDIT_INFORMATION |
                LSA_AccessPolicy.POLICY_GET_PRIVATE_INFORMATION |
                LSA_AccessPolicy.POLICY_TRUST_ADMIN |
                LSA_AccessPolicy.POLICY_CREATE_ACCOUNT |
                LSA_AccessPolicy.POLICY_CREATE_SECRET |
                LSA_AccessPolicy.POLICY_CREATE_PRIVILEGE |
                LSA_AccessPolicy.POLICY_SET_DEFAULT_QUOTA_LIMITS |
                LSA_AccessPolicy.POLICY_SET_AUDIT_REQUIREMENTS |
                LSA_AccessPolicy.POLICY_AUDIT_LOG_ADMIN |
                LSA_AccessPolicy.POLICY_SERVER_ADMIN |
                LSA_AccessPolicy.POLICY_LOOKUP_NAMES |
                LSA_AccessPolicy.POLICY_NOTIFICATION);

            //initialize a pointer for the policy handle
            IntPtr policyHandle = IntPtr.Zero;
            LSA_OBJECT_ATTRIBUTES objectAttributes = new LSA_OBJECT_ATTRIBUTES();


            // these attributes are not used, but LsaOpenPolicy wants them to exists
            objectAttributes.Length = 0;
            objectAttributes.RootDirectory = IntPtr.Zero;
            objectAttributes.Attributes = 0;
            objectAttributes.SecurityDescriptor = IntPtr.Zero;
            objectAttributes.SecurityQualityOfService = IntPtr.Zero;

            //get a policy handle
            winErrorCode = LsaNtStatusToWinError(LsaOpenPolicy(
                ref systemName,
                ref objectAttributes,
                LSA_ALL_ACCESS,
                out policyHandle));
            // LsaNtStatusToWinError maps a successful status to 0, so any other value means the
            // policy handle was not opened.
            if (winErrorCode != 0)
            {
                throw new Exception("OpenPolicy failed: " + winErrorCode);
            }

            // LsaAddAccountRights takes an array of rights together with its count, and this call
            // builds a single entry.
            var myUserRight = new LSA_UNICODE_STRING[1];
            //default initialize
            myUserRight[0] = new LSA_UNICODE_STRING();
            //init buffer
            myUserRight[0].Buffer = Marshal.StringToHGlobalUni(privilegeName);
            // Both lengths count bytes, not characters. For example, SeServiceLogonRight has 19
            // characters, which gives a Length of 38 and a MaximumLength of 40; the extra two
            // bytes cover the terminator that StringToHGlobalUni writes.
            myUserRight[0].Length = (ushort)(privilegeName.Length * 2);
            myUserRight[0].MaximumLength = (ushort)((privilegeName.Length + 1) * 2);

            UInt32 myRightsCount = 1;
            winErrorCode = LsaNtStatusToWinError(LsaAddAccountRights(
                policyHandle,
                sid,
                myUserRight,
                myRightsCount
                ));
            // The string buffer is freed right after the call and before the result is checked, so
            // it is released on success and on failure alike.
            Marshal.FreeHGlobal(myUserRight[0].Buffer);
            if (winErrorCode != 0)
            {
                throw new Exception("LsaAddAccountRights failed: " + winErrorCode);
            }

            Console.WriteLine("Succesfull granted " + privilegeName + " to " + accountName);


            // close the policy
            LsaClose(policyHandle);
            Marshal.FreeHGlobal(sid);

            return winErrorCode;
        }

        /// <summary>
        /// Mirrors the native counted UTF-16 string: two byte lengths followed by a pointer to
        /// characters that need not end in a terminator.
        /// </summary>
        struct LSA_UNICODE_STRING
        {
            public UInt16 Length;
            public UInt16 MaximumLength;
            public System.IntPtr Buffer;
        }

        /// <summary>
        /// Sequential layout keeps the fields in the native order; here every field stays zeroed.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        struct LSA_OBJECT_ATTRIBUTES
        {
            public int Length;
            public IntPtr RootDirectory;
            public readonly LSA_UNICODE_STRING ObjectName;
            public uint Attributes;
            public IntPtr SecurityDescriptor;
            public IntPtr SecurityQualityOfService;
        }

        //Action that can be performed on a policy object
        private enum LSA_AccessPolicy : long
        {
            POLICY_VIEW_LOCAL_INFORMATION = 0x00000001L,
            POLICY_VIEW_AUDIT_INFORMATION = 0x00000002L,
            POLICY_GET_PRIVATE_INFORMATION = 0x00000004L,
            POLICY_TRUST_ADMIN = 0x00000008L,
            POLICY_CREATE_ACCOUNT = 0x00000010L,
            POLICY_CREATE_SECRET = 0x00000020L,
            POLICY_CREATE_PRIVILEGE = 0x00000040L,
            POLICY_SET_DEFAULT_QUOTA_LIMITS = 0x00000080L,
            POLICY_SET_AUDIT_REQUIREMENTS = 0x00000100L,
            POLICY_AUDIT_LOG_ADMIN = 0x00000200L,
            POLICY_SERVER_ADMIN = 0x00000400L,
            POLICY_LOOKUP_NAMES = 0x00000800L,
            POLICY_NOTIFICATION = 0x00001000L
        }
    }
}
