/*
 * Loads a native library from the executable's folder when constructed, binds each of its exports
 * to a private cdecl delegate field, and exposes public methods that forward to those delegates
 * and return the native integer code unchanged. The library must load in the constructor before
 * any method is usable; an export that is not found leaves its field null, and calling the wrapper
 * method that uses it throws NullReferenceException. Most operations come in pairs: one passes the
 * caller's password or credential, and the Mdm-prefixed one passes null in that position. Methods
 * with ref outputs hand a local to native code and copy it out afterwards. The item getters and
 * setters read a whole settings text through the buffered getter, find the first line holding an
 * "@current" entry and read or rewrite its quoted value; the setters then send the edited text
 * back through the buffered setter.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace abscs
{
    #region Inner classes

    // Wrapper to abs.dll
    public class ABSCSWrapper
    {
        #region Constants
        /// <summary>
        /// Every delegate here carries Cdecl so the marshaler calls the function pointer with the C
        /// calling convention; each signature must match its native export exactly, or arguments
        /// and the stack are misread.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int absInitialize();

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int absFinalize();

        /// <summary>
        /// LPWStr parameters are passed as pointers to null-terminated UTF-16 text, and a null
        /// string becomes a null pointer, which is how the Mdm-prefixed methods send "no password".
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int createAdminPasswordFile([MarshalAs(UnmanagedType.LPWStr)] string filename, [MarshalAs(UnmanagedType.LPWStr)] string password);


        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int renewAdminPasswordFile([MarshalAs(UnmanagedType.LPWStr)] string filename, [MarshalAs(UnmanagedType.LPWStr)] string password);


        /// <summary>
        /// The constructor binds this delegate to the export named
        /// RenewAdminPasswordFileWithCredential, so its name does not match the native name; the
        /// public overload always passes an empty signkey.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int renewAdminPasswordFileWithSignature([MarshalAs(UnmanagedType.LPWStr)] string filename, [MarshalAs(UnmanagedType.LPWStr)] string password, [MarshalAs(UnmanagedType.LPWStr)] string signkey, [MarshalAs(UnmanagedType.LPWStr)] string signature);


        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int renewAdminPassword([MarshalAs(UnmanagedType.LPWStr)] string currentPassword, [MarshalAs(UnmanagedType.LPWStr)] string newPassword);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int renewAdminPasswordWithSignature([MarshalAs(UnmanagedType.LPWStr)] string currentPassword, [MarshalAs(UnmanagedType.LPWStr)] string newPassword, [MarshalAs(UnmanagedType.LPWStr)] string signkey, [MarshalAs(UnmanagedType.LPWStr)] string signature);


        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int setUsbLockFunction(int lockFunction, [MarshalAs(UnmanagedType.LPWStr)] string password);


        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int setDvdLockFunction(int lockFunction, [MarshalAs(UnmanagedType.LPWStr)] string password);


        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int changeCustomLogo([MarshalAs(UnmanagedType.LPWStr)] string bmpFile, [MarshalAs(UnmanagedType.LPWStr)] string credential);


        /// <summary>
        /// Each ref uint is passed as a pointer to a 32-bit unsigned value that the native function
        /// can write.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int getPlatformCapability(ref uint interface_revision, ref uint api_lvl);


        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int getUsbLockStatus(ref int usblock_status);


        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int getDvdLockStatus(ref int dvdlock_status);


        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int resetBiosSettings([MarshalAs(UnmanagedType.LPWStr)] string password);


        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int setBiosSetting(int type, [MarshalAs(UnmanagedType.LPWStr)] string filter, [MarshalAs(UnmanagedType.LPWStr)] string password, [MarshalAs(UnmanagedType.LPWStr)] string ifile);

        /// <summary>
        /// The trailing bool has no MarshalAs, so it is marshaled as a 4-byte Win32 BOOL; the
        /// public wrapper always passes false here.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int setBiosSettingWithCredential(int type, [MarshalAs(UnmanagedType.LPWStr)] string filter, [MarshalAs(UnmanagedType.LPWStr)] string credential, [MarshalAs(UnmanagedType.LPWStr)] string ifile, bool enforement);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int setBiosSettingBuffered(int type, [MarshalAs(UnmanagedType.LPWStr)] string filter, [MarshalAs(UnmanagedType.LPWStr)] string password, [MarshalAs(UnmanagedType.LPWStr)] string ibuf);


        /// <summary>
        /// The native side writes into obuf the address of a buffer it owns; the managed side only
        /// reads it and must hand it back through releaseBiosSettingBuffer, never free it itself.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int getBiosSettingBuffered(int type, [MarshalAs(UnmanagedType.LPWStr)] string filter, [MarshalAs(UnmanagedType.LPWStr)] string password, ref IntPtr obuf);


        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void releaseBiosSettingBuffer(IntPtr buf);


        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int getBiosSetting(int type, [MarshalAs(UnmanagedType.LPWStr)] string filter, [MarshalAs(UnmanagedType.LPWStr)] string password, [MarshalAs(UnmanagedType.LPWStr)] string ofile);


        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int clearAdminPassword([MarshalAs(UnmanagedType.LPWStr)] string CurrentPassword);


        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int getBiosAdminPasswordStatus(ref int status);


        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int getBiosAdminPasswordSyncStatus([MarshalAs(UnmanagedType.LPWStr)] string password, ref int status);


        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int getActMode(ref int mode);


        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int setUpdateFwBypassPwdFlag(int flag, [MarshalAs(UnmanagedType.LPWStr)] string password);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int getActBiosVersionMatchStatus(ref int status);


        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int enrollDevice([MarshalAs(UnmanagedType.LPWStr)] string password, [MarshalAs(UnmanagedType.LPWStr)] string keyfile);


        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int revokeEnrollment([MarshalAs(UnmanagedType.LPWStr)] string password);


        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int signConfigFile([MarshalAs(UnmanagedType.LPWStr)] string ifile, [MarshalAs(UnmanagedType.LPWStr)] string privateKey, [MarshalAs(UnmanagedType.LPWStr)] string passphrase, [MarshalAs(UnmanagedType.LPWStr)] string ofile);


        /// <summary>
        /// The return is marshaled as a single byte (I1) and not as the default 4-byte BOOL, so
        /// only one byte of the native result is read; zero becomes false and any other value
        /// becomes true.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private delegate bool checkMigrationActBiosInterface();


        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int migrationActBiosInterface([MarshalAs(UnmanagedType.LPWStr)] string password);


        /// <summary>
        /// CharSet.Unicode makes this bind to LoadLibraryW, so the full path reaches Windows as
        /// UTF-16; SetLastError lets Marshal.GetLastWin32Error report why a load returned zero.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr LoadLibrary(string dllToLoad);

        /// <summary>
        /// GetProcAddress exists only in an ANSI form, so export names are marshaled as ANSI text.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern IntPtr GetProcAddress(IntPtr hModule, string procedureName);

        /// <summary>
        /// Decrements the module's reference count; once it reaches zero the code behind every
        /// bound delegate is unloaded.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern bool FreeLibrary(IntPtr hModule);

        /// <summary>
        /// Resolves one export by name and wraps it in a delegate of the given type. It returns
        /// null instead of throwing when the export is absent, so the constructor keeps binding the
        /// remaining exports and only the method that needs the missing one fails later.
        /// </summary>
        private static Delegate GetAddress(IntPtr instance, string functionName, Type delegateType)
        {
            IntPtr addr = GetProcAddress(instance, functionName);

            if (addr == IntPtr.Zero)
            {
                return null;
            }
            // The delegate type supplies the calling convention and parameter marshaling, so the
            // type passed in must be the one the caller casts the result to; a mismatched cast
            // throws InvalidCastException.
            return Marshal.GetDelegateForFunctionPointer(addr, delegateType);
        }

        private static string GetActPath()
        {
            string[] pathEntries = Environment.GetEnvironmentVariables()["Path"].ToString().Split(';');
            string ACTPath = "";
            foreach (var pathEntry in pathEntries)
            {
                if (pathEntry.Contains("BriveriaConfigurationTool"))
                {
                    ACTPath = pathEntry;
                    break;
                }
            }

            return ACTPath;
        }

        private static string GetExePath()
        {
            // Appends a backslash so a bare file name can be concatenated directly: a folder D
            // gives "D\" and then "D\abs.dll".
            return Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\";
        }
        #endregion

        #region Enumerations
        // DVD Setting Types
        public enum DVDLOCK : int
        {
            /// <summary>
            /// These values go to the DVD lock export as its lockFunction argument: 0, 1 or 2.
            /// </summary>
            DVD_ENABLE_DVD = 0,
            DVD_READ_ONLY = 1,
            DVD_DISABLE = 2,
        }

        // USB Setting Types
        public enum USBLOCK : int
        {
            /// <summary>
            /// The wrapper methods pass only the first three members (0 to 2) to the USB lock
            /// export; the DVD-named members here carry 3 to 5 and differ from the values DVDLOCK
            /// uses.
            /// </summary>
            USB_ENABLE_STORAGE = 0,
            USB_READ_ONLY = 1,
            USB_PERIPHERAL_ONLY = 2,
            DVD_ENABLE_DVD = 3,
            DVD_READ_ONLY = 4,
            DVD_DISABLE = 5,
        }
        #endregion

        #region Variables

        // Functions
        private absInitialize _AbsInitialize;
        /// <summary>
        /// One field per export; each stays null if the library failed to load or that export was
        /// not found.
        /// </summary>
        private absFinalize _AbsFinalize;
        private createAdminPasswordFile _CreateAdminPasswordFile;
        private renewAdminPasswordFile _RenewAdminPasswordFile;
        private renewAdminPasswordFileWithSignature _RenewAdminPasswordFileWithSignature;
        private renewAdminPassword _RenewAdminPassword;
        private renewAdminPasswordWithSignature _RenewAdminPasswordWithSignature;
        private setUsbLockFunction _SetUsbLockFunction;
        private setDvdLockFunction _SetDvdLockFunction;
        private changeCustomLogo _ChangeCustomLogo;
        private getPlatformCapability _GetPlatformCapability;
        private getUsbLockStatus _GetUsbLockStatus;
        private getDvdLockStatus _GetDvdLockStatus;
        private resetBiosSettings _ResetBiosSettings;
        private setBiosSetting _SetBiosSetting;
        private setBiosSettingWithCredential _SetBiosSettingWithCredential;
        private setBiosSettingBuffered _SetBiosSettingBuffered;
        private getBiosSettingBuffered _GetBiosSettingBuffered;
        private releaseBiosSettingBuffer _ReleaseBiosSettingBuffer;
        private getBiosSetting _GetBiosSetting;
        private clearAdminPassword _ClearAdminPassword;
        private getBiosAdminPasswordStatus _GetBiosAdminPasswordStatus;
        private getBiosAdminPasswordSyncStatus _GetBiosAdminPasswordSyncStatus;
        private getActMode _GetActMode;
        private setUpdateFwBypassPwdFlag _SetUpdateFwBypassPwdFlag;
        private getActBiosVersionMatchStatus _GetActBiosVersionMatchStatus;
        private enrollDevice _EnrollDevice;
        private revokeEnrollment _RevokeEnrollment;
        private signConfigFile _SignConfigFile;
        private checkMigrationActBiosInterface _CheckMigrationActBiosInterface;
        private migrationActBiosInterface _MigrationActBiosInterface;

        // DLL loading

        private IntPtr absLib = IntPtr.Zero;
        #endregion

        #region Constructor
        /// <summary>
        /// Builds the library path from the executable's folder and chooses the file by process
        /// bitness, because a process can only load a native DLL built for its own bitness.
        /// </summary>
        public ABSCSWrapper()
        {
            string absDllPath = "";
            string exePath = GetExePath();
            // Is64BitProcess describes the running process, not the operating system, so a 32-bit
            // process on 64-bit Windows loads abs_x86.dll.
            if (Environment.Is64BitProcess)
            {
                absDllPath = exePath + "abs.dll";
            }
            else
            {
                absDllPath = exePath + "abs_x86.dll";
            }

            absLib = LoadLibrary(absDllPath);
            // On a failed load the constructor prints a message and returns without throwing; the
            // object still exists with absLib zero and every delegate null, so any later wrapper
            // call throws NullReferenceException.
            if (absLib == IntPtr.Zero)
            {
                Console.WriteLine("LoadLibrary Fails!");
                return;
            }

            // Each lookup is independent, so a missing export nulls only its own field. The string
            // is the native export name and must match it exactly, including case.
            _AbsInitialize = (absInitialize)GetAddress(absLib, "AbsInitialize", (typeof(absInitialize)));
            _AbsFinalize = (absFinalize)GetAddress(absLib, "AbsFinalize", (typeof(absFinalize)));
            _CreateAdminPasswordFile = (createAdminPasswordFile)GetAddress(absLib, "CreateAdminPasswordFile", (typeof(createAdminPasswordFile)));
            _RenewAdminPasswordFile = (renewAdminPasswordFile)GetAddress(absLib, "RenewAdminPasswordFile", (typeof(renewAdminPasswordFile)));
            _RenewAdminPasswordFileWithSignature = (renewAdminPasswordFileWithSignature)GetAddress(absLib, "RenewAdminPasswordFileWithCredential", (typeof(renewAdminPasswordFileWithSignature)));
            _RenewAdminPassword = (renewAdminPassword)GetAddress(absLib, "RenewAdminPassword", (typeof(renewAdminPassword)));
            // As with the file variant, this field is bound to an export ending in WithCredential
            // rather than WithSignature.
            _RenewAdminPasswordWithSignature = (renewAdminPasswordWithSignature)GetAddress(absLib, "RenewAdminPasswordWithCredential", (typeof(renewAdminPasswordWithSignature)));
            _SetUsbLockFunction = (setUsbLockFunction)GetAddress(absLib, "SetUsbLockFunction", (typeof(setUsbLockFunction)));
            _SetDvdLockFunction = (setDvdLockFunction)GetAddress(absLib, "SetDvdLockFunction", (typeof(setDvdLockFunction)));
            _ChangeCustomLogo = (changeCustomLogo)GetAddress(absLib, "ChangeCustomLogo", (typeof(changeCustomLogo)));
            _GetPlatformCapability = (getPlatformCapability)GetAddress(absLib, "GetPlatformCapability", (typeof(getPlatformCapability)));
            _GetUsbLockStatus = (getUsbLockStatus)GetAddress(absLib, "GetUsbLockStatus", (typeof(getUsbLockStatus)));
            _GetDvdLockStatus = (getDvdLockStatus)GetAddress(absLib, "GetDvdLockStatus", (typeof(getDvdLockStatus)));
            _ResetBiosSettings = (resetBiosSettings)GetAddress(absLib, "ResetBiosSettings", (typeof(resetBiosSettings)));
            _SetBiosSetting = (setBiosSetting)GetAddress(absLib, "SetBiosSetting", (typeof(setBiosSetting)));
            _SetBiosSettingWithCredential = (setBiosSettingWithCredential)GetAddress(absLib, "SetBiosSettingWithCredential", (typeof(setBiosSettingWithCredential)));
            _SetBiosSettingBuffered = (setBiosSettingBuffered)GetAddress(absLib, "SetBiosSettingBuffered", (typeof(setBiosSettingBuffered)));
            _GetBiosSettingBuffered = (getBiosSettingBuffered)GetAddress(absLib, "GetBiosSettingBuffered", (typeof(getBiosSettingBuffered)));
            _ReleaseBiosSettingBuffer = (releaseBiosSettingBuffer)GetAddress(absLib, "ReleaseBiosSettingBuffer", (typeof(releaseBiosSettingBuffer)));
            _GetBiosSetting = (getBiosSetting)GetAddress(absLib, "GetBiosSetting", (typeof(getBiosSetting)));
            _ClearAdminPassword = (clearAdminPassword)GetAddress(absLib, "ClearAdminPassword", (typeof(clearAdminPassword)));
            _GetBiosAdminPasswordStatus = (getBiosAdminPasswordStatus)GetAddress(absLib, "GetBiosAdminPasswordStatus", (typeof(getBiosAdminPasswordStatus)));
            _GetBiosAdminPasswordSyncStatus = (getBiosAdminPasswordSyncStatus)GetAddress(absLib, "GetBiosAdminPasswordSyncStatus", (typeof(getBiosAdminPasswordSyncStatus)));
            _GetActMode = (getActMode)GetAddress(absLib, "GetActMode", (typeof(getActMode)));
            _SetUpdateFwBypassPwdFlag = (setUpdateFwBypassPwdFlag)GetAddress(absLib, "SetUpdateFwBypassPwdFlag", (typeof(setUpdateFwBypassPwdFlag)));
            _GetActBiosVersionMatchStatus = (getActBiosVersionMatchStatus)GetAddress(absLib, "GetActBiosVersionMatchStatus", (typeof(getActBiosVersionMatchStatus)));
            _EnrollDevice = (enrollDevice)GetAddress(absLib, "EnrollDevice", (typeof(enrollDevice)));
            _RevokeEnrollment = (revokeEnrollment)GetAddress(absLib, "RevokeEnrollment", (typeof(revokeEnrollment)));
            _SignConfigFile = (signConfigFile)GetAddress(absLib, "SignConfigFile", (typeof(signConfigFile)));
            _CheckMigrationActBiosInterface = (checkMigrationActBiosInterface)GetAddress(absLib, "CheckMigrationActBiosInterface", (typeof(checkMigrationActBiosInterface)));
            _MigrationActBiosInterface = (migrationActBiosInterface)GetAddress(absLib, "MigrationActBiosInterface", (typeof(migrationActBiosInterface)));
        }

        /// <summary>
        /// Runs on the finalizer thread when the object is collected and releases the module
        /// handle; no delegate taken from this instance can be called after that point.
        /// </summary>
        ~ABSCSWrapper()
        {
            FreeLibrary(absLib);
        }
        #endregion

        #region ABSCSWrapper Methods
        public int AbsInitialize()
        {
            // Forwards to the native initializer and returns its code; nothing in this class calls
            // it, so the caller decides when it runs relative to the other methods.
            return _AbsInitialize();
        }

        public int AbsFinalize()
        {
            return _AbsFinalize();
        }

        /* Commands*/

        /* Admin Password Relevant Request*/
        public int CreateAdminPasswordFile(string filename, string password)
        {
            // Both strings reach native code as UTF-16 pointers, and the result code is returned
            // as is.
            return _CreateAdminPasswordFile(filename, password);
        }

        public int MdmCreateAdminPasswordFile(string password)
        {
            // Uses the same export as CreateAdminPasswordFile but passes a null pointer as the
            // file name.
            return _CreateAdminPasswordFile(null, password);
        }

        public int RenewAdminPasswordFile(string filename, string newPassword)
        {
            return _RenewAdminPasswordFile(filename, newPassword);
        }

        public int RenewAdminPasswordFile(string filename, string newPassword, string signature)
        {
            // Routes to the WithCredential export, passing an empty string as signkey along with
            // the caller's signature.
            return _RenewAdminPasswordFileWithSignature(filename, newPassword, "", signature);
        }

        public int RenewAdminPassword(string currentPassword, string newPassword)
        {
            return _RenewAdminPassword(currentPassword, newPassword);
        }


        public int RenewAdminPassword(string currentPassword, string newPassword, string signature)
        {
            // Same shape as the signature overload of RenewAdminPasswordFile: an empty signkey,
            // then the caller's signature.
            return _RenewAdminPasswordWithSignature(currentPassword, newPassword, "", signature);
        }

        public int MdmRenewAdminPasswordFile(string password)
        {
            // Sends a null file name to the same renew export that RenewAdminPasswordFile uses.
            return _RenewAdminPasswordFile(null, password);
        }

        public int MdmRenewAdminPasswordFile(string old_password, string password)
        {
            // A failure to clear the old password is returned before the new password file is
            // created.
            int ret = ClearAdminPassword(old_password);
            if (ret != 0)
            {
                return ret;
            }
            // The old password is cleared through ClearAdminPassword, not MdmClearAdminPassword,
            // so the mode check and a possible revocation run first; only after that returns 0 is
            // a new file created with a null file name.
            return MdmCreateAdminPasswordFile(password);
        }

        /* USB Lock Function Request*/
        public int SetUsbEnableStorage(string password)
        {
            // The enum is cast to int because the delegate takes a plain int; USB_ENABLE_STORAGE
            // sends 0.
            return _SetUsbLockFunction((int)USBLOCK.USB_ENABLE_STORAGE, password);
        }

        public int MdmSetUsbEnableStorage()
        {
            // Same lockFunction value as SetUsbEnableStorage, with a null password pointer.
            return _SetUsbLockFunction((int)USBLOCK.USB_ENABLE_STORAGE, null);
        }

        public int SetUsbReadOnly(string password)
        {
            return _SetUsbLockFunction((int)USBLOCK.USB_READ_ONLY, password);
        }

        public int MdmSetUsbReadOnly()
        {
            return _SetUsbLockFunction((int)USBLOCK.USB_READ_ONLY, null);
        }

        public int SetPeripheralOnly(string password)
        {
            // USB_PERIPHERAL_ONLY sends 2.
            return _SetUsbLockFunction((int)USBLOCK.USB_PERIPHERAL_ONLY, password);
        }

        public int MdmSetPeripheralOnly()
        {
            return _SetUsbLockFunction((int)USBLOCK.USB_PERIPHERAL_ONLY, null);
        }

        /* DVD Lock Function Request*/
        public int SetDvdEnableDvd(string password)
        {
            // DVDLOCK.DVD_ENABLE_DVD sends 0 to the DVD export; USBLOCK.DVD_ENABLE_DVD would send
            // 3.
            return _SetDvdLockFunction((int)DVDLOCK.DVD_ENABLE_DVD, password);
        }

        public int MdmSetDvdEnableDvd()
        {
            return _SetDvdLockFunction((int)DVDLOCK.DVD_ENABLE_DVD, null);
        }

        public int SetDvdReadOnly(string password)
        {
            return _SetDvdLockFunction((int)DVDLOCK.DVD_READ_ONLY, password);
        }

        public int MdmSetDvdReadOnly()
        {
            return _SetDvdLockFunction((int)DVDLOCK.DVD_READ_ONLY, null);
        }

        public int SetDvdDisable(string password)
        {
            // DVDLOCK.DVD_DISABLE sends 2.
            return _SetDvdLockFunction((int)DVDLOCK.DVD_DISABLE, password);
        }

        public int MdmSetDvdDisable()
        {
            return _SetDvdLockFunction((int)DVDLOCK.DVD_DISABLE, null);
        }

        /* Custom Logo Change Request*/
        public int ChangeCustomLogo(string bmpFile, string credential)
        {
            return _ChangeCustomLogo(bmpFile, credential);
        }

        public int MdmChangeCustomLogo(string bmpFile)
        {
            // Passes a null credential pointer along with the caller's bitmap path.
            return _ChangeCustomLogo(bmpFile, null);
        }

        /* Get Platform Capability Request*/
        public int GetPlatformCapability(ref uint interface_revision, ref uint api_lvl)
        {
            // The locals start at 0 and are copied into the caller's variables after the call, so
            // whatever the caller passed in is always overwritten; if native code leaves a value
            // unwritten, the caller receives 0.
            uint l_interface_revision = 0;
            uint l_api_lvl = 0;
            int ret = _GetPlatformCapability(ref l_interface_revision, ref l_api_lvl);

            interface_revision = l_interface_revision;
            api_lvl = l_api_lvl;

            return ret;
        }

        public int MdmGetPlatformCapability(ref uint interface_revision, ref uint api_lvl)
        {
            uint l_interface_revision = 0;
            uint l_api_lvl = 0;
            // The steps match GetPlatformCapability exactly, since this call takes no password to
            // replace with null.
            int ret = _GetPlatformCapability(ref l_interface_revision, ref l_api_lvl);

            interface_revision = l_interface_revision;
            api_lvl = l_api_lvl;

            return ret;
        }

        /* Get USB Lock Status Request*/
        public int GetUsbLockStatus(ref int lockstatus)
        {
            // Starts at -1 and is copied out after the call, so if native code does not write the
            // status the caller gets -1 and not their earlier value.
            int ll_lockstatus = -1;

            int ret = _GetUsbLockStatus(ref ll_lockstatus);

            lockstatus = ll_lockstatus;

            return ret;
        }

        /* Get DVD Lock Status Request*/
        public int GetDvdLockStatus(ref int lockstatus)
        {
            int ll_lockstatus = -1;

            int ret = _GetDvdLockStatus(ref ll_lockstatus);

            lockstatus = ll_lockstatus;

            return ret;
        }

        /*Get Bios AdminPassword Status*/
        public int GetBiosAdminPasswordStatus(ref int status)
        {
            int ll_status = -1;
            // Same pattern: a -1 starting value is passed by reference, then copied out regardless
            // of ret.
            int ret = _GetBiosAdminPasswordStatus(ref ll_status);
            status = ll_status;

            return ret;
        }

        /*Get Bios AdminPassword sync Status*/
        public int GetBiosAdminPasswordSyncStatus(string password, ref int status)
        {
            int ll_status = -1;
            // The password is passed through unchanged alongside the status pointer.
            int ret = _GetBiosAdminPasswordSyncStatus(password, ref ll_status);
            status = ll_status;

            return ret;
        }

        /*Get Bios activation Status*/
        public int GetActMode(ref int mode)
        {
            int ll_mode = -1;
            // ClearAdminPassword reads this same export and checks the mode for the value 3.
            int ret = _GetActMode(ref ll_mode);
            mode = ll_mode;
            return ret;
        }

        /*Get BIOS version Status*/
        public int GetActBiosVersionMatchStatus(ref int status)
        {
            int ll_status = -1;
            // Starts at -1 like the other status getters, so an unwritten status reads as -1.
            int ret = _GetActBiosVersionMatchStatus(ref ll_status);
            status = ll_status;
            return ret;
        }

        /* Configure update firmware bypass password mode*/
        public int MdmSetUpdateFwBypassPwdFlag(int flag)
        {
            // The flag is passed unchanged with a null password pointer.
            return _SetUpdateFwBypassPwdFlag(flag, null);
        }

        public int SetUpdateFwBypassPwdFlag(int flag, string password)
        {
            return _SetUpdateFwBypassPwdFlag(flag, password);
        }

        /*Reset BIOS Setting Request*/
        public int ResetBiosSettings(string password)
        {
            return _ResetBiosSettings(password);
        }

        public int MdmResetBiosSettings()
        {
            return _ResetBiosSettings(null);
        }

        /*Set BIOS Setting Request*/
        public int SetBiosSetting(int type, string filter, string password, string ifile)
        {
            // ifile is a path handed to native code, unlike SetBiosSettingBuffered, which sends
            // the settings text itself.
            return _SetBiosSetting(type, filter, password, ifile);
        }

        public int MdmSetBiosSetting(int type, string filter, string ifile)
        {
            return _SetBiosSetting(type, filter, null, ifile);
        }

        public int SetBiosSettingWithCredential(int type, string filter, string credential, string ifile)
        {
            // Always sends false as the final flag, so callers cannot set it through this wrapper.
            return _SetBiosSettingWithCredential(type, filter, credential, ifile, false);
        }

        public int SetBiosSettingBuffered(int type, string filter, string password, string ibuf)
        {
            // ibuf is the full settings text sent as one UTF-16 string; SetBiosItem relies on this
            // to write back an edited copy.
            return _SetBiosSettingBuffered(type, filter, password, ibuf);
        }

        public int MdmSetBiosSettingBuffered(int type, string filter, string ibuf)
        {
            return _SetBiosSettingBuffered(type, filter, null, ibuf);
        }

        /*Get BIOS Setting Request*/
        public int GetBiosSettingBuffered(int type, string filter, string password, ref IntPtr obuf)
        {
            IntPtr l_obuf = IntPtr.Zero;
            // Native code writes the buffer address into l_obuf; the caller receives it and must
            // pass it to ReleaseBiosSettingBuffer once done reading.
            int ret = _GetBiosSettingBuffered(type, filter, password, ref l_obuf);
            obuf = l_obuf;
            return ret;
        }

        public int MdmGetBiosSettingBuffered(int type, string filter, ref IntPtr obuf)
        {
            IntPtr l_obuf = IntPtr.Zero;
            // Same as GetBiosSettingBuffered with a null password; the returned pointer still has
            // to be released.
            int ret = _GetBiosSettingBuffered(type, filter, null, ref l_obuf);
            obuf = l_obuf;
            return ret;
        }

        /*Get BIOS Setting Request with string type output*/
        public int GetBiosSettingBufferedString(int type, string filter, string password, ref string sbuf)
        {
            string out_sbuf = "";
            IntPtr obuf = IntPtr.Zero;
            // The buffer is converted and released whatever ret is; if the pointer is still zero,
            // PtrToStringAuto returns null and sbuf becomes null.
            int ret = GetBiosSettingBuffered(type, filter, password, ref obuf);
            // On Windows PtrToStringAuto reads the buffer as null-terminated UTF-16 and copies it
            // into a managed string, so the copy has to happen before the release on the next
            // line.
            out_sbuf = Marshal.PtrToStringAuto(obuf);
            // After this call only the managed copy in out_sbuf is used, never obuf.
            ReleaseBiosSettingBuffer(obuf);
            sbuf = out_sbuf;
            return ret;
        }

        public int MdmGetBiosSettingBufferedString(int type, string filter, ref string sbuf)
        {
            string out_sbuf = "";
            IntPtr obuf = IntPtr.Zero;
            // Uses the null-password read, then follows the same copy-then-release order as
            // GetBiosSettingBufferedString.
            int ret = GetBiosSettingBuffered(type, filter, null, ref obuf);
            out_sbuf = Marshal.PtrToStringAuto(obuf);
            ReleaseBiosSettingBuffer(obuf);
            sbuf = out_sbuf;
            return ret;
        }

        /* Release BIOS Setting Buffer Request*/
        public void ReleaseBiosSettingBuffer(IntPtr buf)
        {
            _ReleaseBiosSettingBuffer(buf);
        }

        public void MdmReleaseBiosSettingBuffer(IntPtr buf)
        {
            // Calls the same export as ReleaseBiosSettingBuffer; either can release a buffer from
            // either buffered getter.
            _ReleaseBiosSettingBuffer(buf);
        }

        public int GetBiosSetting(int type, string filter, string password, string ofile)
        {
            // ofile is a path given to native code for the output, unlike the buffered getter,
            // which returns a pointer.
            return _GetBiosSetting(type, filter, password, ofile);
        }

        public int MdmGetBiosSetting(int type, string filter, string ofile)
        {
            return _GetBiosSetting(type, filter, null, ofile);
        }

        /*Reset admin password request*/
        public int ClearAdminPassword(string password)
        {
            // The mode is read first; if that query fails, its code is returned and nothing is
            // revoked or cleared.
            int ret = -1;
            int mode = -1;
            ret = _GetActMode(ref mode);
            if (ret != 0)
            {
                return ret;
            }
            // In mode 3, enrollment is revoked with the same password before the clear, and a
            // failed revocation returns its code without clearing. Any other mode goes straight to
            // the clear. Example: mode 3, revoke returns 0, and the result is whatever the clear
            // export returns.
            if (mode == 3) // client mode
            {
                ret = _RevokeEnrollment(password);
                if (ret != 0)
                {
                    return ret;
                }
            }
            ret = _ClearAdminPassword(password);
            return ret;

        }

        public int MdmClearAdminPassword()
        {
            // Unlike ClearAdminPassword, this skips the mode query and revocation and sends a null
            // pointer straight to the clear export.
            return _ClearAdminPassword(null);
        }

        public int GetBiosItem(string filter, string password, ref string current_setting)
        {
            string buf = "";
            // Reads the whole settings text for filter with type 2, the same type SetBiosItem
            // writes back with. If no line contains "@current", current_setting keeps the caller's
            // value; the method returns the read's code.
            int ret = GetBiosSettingBufferedString(2, filter, password, ref buf);
            if (ret != 0)
            {
                return ret;
            }
            // Splitting on "\n" alone leaves any "\r" at the end of a line, and the pattern
            // ignores it because matching stops at the closing quote.
            string[] lines = buf.Split(new string[] { "\n" }, StringSplitOptions.None);
            for (int i = 0; i < lines.Length; i++)
            {
                if (lines[i].Contains("@current"))
                {
                    // The pattern captures the whole value between the quotes after "@current" on
                    // the first line that contains it. If that line does not match,
                    // Groups[1].Value is an empty string.
                    Regex currentPattern = new Regex(@"\""@current\"" : \""([^\""]*)\""");
                    // Example: a line such as  "@current" : "Enabled",  gives Groups[1] equal to
                    // Enabled. The literal needs exactly one space on each side of the colon, so
                    // "@current":"Enabled" contains the marker but does not match.
                    Match match = currentPattern.Match(lines[i]);
                    current_setting = match.Groups[1].Value;
                    break;
                }
            }
            return ret;
        }

        public int SetBiosItem(string filter, string password, string setting)
        {
            // The replacement text is built from the new value: setting Disabled gives "@current"
            // : "Disabled".
            string current_setting = string.Format("\"@current\" : \"{0}\"", setting);
            string buf = "";
            // A failed read stops the method with its code before anything is written.
            int ret = GetBiosSettingBufferedString(2, filter, password, ref buf);
            if (ret != 0)
            {
                return ret;
            }
            // Split and Join both use "\n", and any "\r" stays attached to its line, so apart from
            // the edited line the text keeps its original line endings.
            string[] lines = buf.Split(new string[] { "\n" }, StringSplitOptions.None);
            for (int i = 0; i < lines.Length; i++)
            {
                if (lines[i].Contains("@current"))
                {
                    Regex currentPattern = new Regex(@"\""@current\"" : \""([^\""]*)\""");
                    // Replace swaps only the matched span and keeps indentation and trailing
                    // punctuation, so  "@current" : "Enabled",  becomes  "@current" : "Disabled",
                    // . A line that contains the marker but does not fit the pattern is left
                    // unchanged.
                    lines[i] = currentPattern.Replace(lines[i], current_setting);
                    break;
                }
            }
            buf = string.Join("\n", lines);
            // The whole text goes back with the same type and filter; if no line was changed, it
            // is sent exactly as read.
            return SetBiosSettingBuffered(2, filter, password, buf);
        }

        public int MdmGetBiosItem(string filter, ref string current_setting)
        {
            string buf = "";
            // Same steps as GetBiosItem, with a null password for the read.
            int ret = MdmGetBiosSettingBufferedString(2, filter, ref buf);
            if (ret != 0)
            {
                return ret;
            }
            string[] lines = buf.Split(new string[] { "\n" }, StringSplitOptions.None);
            for (int i = 0; i < lines.Length; i++)
            {
                if (lines[i].Contains("@current"))
                {
                    Regex currentPattern = new Regex(@"\""@current\"" : \""([^\""]*)\""");
                    Match match = currentPattern.Match(lines[i]);
                    current_setting = match.Groups[1].Value;
                    break;
                }
            }
            return ret;
        }

        public int MdmSetBiosItem(string filter, string setting)
        {
            string current_setting = string.Format("\"@current\" : \"{0}\"", setting);
            string buf = "";
            // Same steps as SetBiosItem, with a null password for both the read and the write.
            int ret = MdmGetBiosSettingBufferedString(2, filter, ref buf);
            if (ret != 0)
            {
                return ret;
            }
            string[] lines = buf.Split(new string[] { "\n" }, StringSplitOptions.None);
            for (int i = 0; i < lines.Length; i++)
            {
                if (lines[i].Contains("@current"))
                {
                    // Only the first "@current" line is replaced.
                    Regex currentPattern = new Regex(@"\""@current\"" : \""([^\""]*)\""");
                    lines[i] = currentPattern.Replace(lines[i], current_setting);
                    break;
                }
            }
            buf = string.Join("\n", lines);
            return MdmSetBiosSettingBuffered(2, filter, buf);
        }

        public int EnrollDevice(string password, string keyfile)
        {
            // Password and keyfile reach native code unchanged as UTF-16 pointers.
            return _EnrollDevice(password, keyfile);
        }

        public int RevokeEnrollment(string password)
        {
            // The same export ClearAdminPassword calls in mode 3, here called without the mode
            // check.
            return _RevokeEnrollment(password);
        }

        public int SignConfigFile(string ifile, string privateKey, string passphrase, string ofile)
        {
            // All four strings, the passphrase among them, go to native code unchanged.
            return _SignConfigFile(ifile, privateKey, passphrase, ofile);
        }

        public bool CheckMigrationActBiosInterface()
        {
            // The one-byte native result is returned as a bool.
            return _CheckMigrationActBiosInterface();
        }

        public int MigrationActBiosInterface(string password)
        {
            // The password is forwarded unchanged; CheckMigrationActBiosInterface is a separate
            // call and is not made here.
            return _MigrationActBiosInterface(password);
        }
        #endregion

    }
    #endregion
}
