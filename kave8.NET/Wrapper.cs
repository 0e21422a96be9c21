/*
 * Loads a native library from a given folder and binds its exported entry points to delegate
 * fields. The constructor walks a table that maps export names to field names, resolves each
 * export with GetProcAddress and stores a matching delegate into the named field by reflection.
 * Most exports are public delegate fields that callers invoke directly. The scan and URL-check
 * exports sit in private fields behind overloads, and those overloads turn unmanaged 4-byte output
 * slots into out parameters. If any step of loading fails, every bound field is cleared, the
 * library is released and the exception goes to the caller; FreeLibrary or the finalizer release
 * the handle later.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Reflection;
using kavsdk8l3.Enums;
using kavsdk8l3.Functions;
using kavsdk8l3.Structures;

namespace kavsdk8l3
{
    /// <summary>
    /// Обертка функций в динамической библиотеке SDK.
    /// </summary>
    public class Wrapper
    {
        /// <summary>
        /// kaveInitializeEx. <br></br>
        /// Initializes the SDK.
        /// </summary>
        public readonly kaveInitializeExW_t kaveInitializeEx;

        /// <summary>
        /// kaveInitializeExA.
        /// </summary>
        public readonly kaveInitializeExA_t kaveInitializeExA;

        /// <summary>
        /// kaveUninitialize.
        /// </summary>
        public readonly kaveUninitialize_t kaveUninitialize;
        
        /// <summary>
        /// kaveGetDatabasesInfo.
        /// </summary>
        public readonly kaveGetDatabasesInfo_t kaveGetDatabasesInfo;
        
        /// <summary>
        /// kaveGetLicenseInfo.
        /// </summary>
        public readonly kaveGetLicenseInfo_t kaveGetLicenseInfo;
        
        /// <summary>
        /// Bound from the export table in the constructor; the public kaveScanFile overloads below
        /// are the only way to reach it.
        /// </summary>
        private readonly kaveScanFileW_t kaveScanFilePtr;
        /// <summary>
        /// kaveScanFile.
        /// </summary>
        public ResultCode kaveScanFile(string scanFileName, uint scanPriority, ScanningMode scanningMode,
                                       CleaningMode cleaningMode, uint scanTimeout, IntPtr userContext, IntPtr objectId,
                                       IntPtr result)
        {
            // Raw form: objectId and result are passed through unchanged, so the caller owns
            // whatever memory they point to and reads it after the call.
            return kaveScanFilePtr(scanFileName, scanPriority, scanningMode, cleaningMode, scanTimeout, userContext,
                                   objectId, result);
        }
        /// <summary>
        /// kaveScanFile.
        /// </summary>
        public ResultCode kaveScanFile(string scanFileName, uint scanPriority, ScanningMode scanningMode,
                                       CleaningMode cleaningMode, uint scanTimeout, IntPtr userContext,
                                       IntPtr objectId, out KAV_RESULT result)
        {
            // One unmanaged slot the size of a uint; the native function writes the scan verdict
            // into it.
            IntPtr ptrOut = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(uint)));
            ResultCode retVal = kaveScanFilePtr(scanFileName, scanPriority, scanningMode, cleaningMode, scanTimeout,
                                                userContext, objectId, ptrOut);
            // The slot is read as a signed Int32 and then reinterpreted as uint, so a raw
            // 0xFFFFFFFF comes back as -1 and then as 4294967295 before the cast to KAV_RESULT.
            result = (KAV_RESULT) ((uint) Marshal.ReadInt32(ptrOut));
            // Freed only after the value has been copied out, so the out parameter never refers to
            // released memory.
            Marshal.FreeHGlobal(ptrOut);
            return retVal;
        }
        /// <summary>
        /// kaveScanFile.
        /// </summary>
        public ResultCode kaveScanFile(string scanFileName, uint scanPriority, ScanningMode scanningMode,
                                       CleaningMode cleaningMode, uint scanTimeout, IntPtr userContext,
                                       out uint objectId, IntPtr result)
        {
            // Here only the object id is captured; result is still the caller's own pointer.
            IntPtr ptrOut = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(uint)));
            ResultCode retVal = kaveScanFilePtr(scanFileName, scanPriority, scanningMode, cleaningMode, scanTimeout,
                                                userContext, ptrOut, result);
            // Same signed-to-unsigned reinterpretation as the verdict: the 4 bytes keep their bit
            // pattern.
            objectId = (uint) Marshal.ReadInt32(ptrOut);
            Marshal.FreeHGlobal(ptrOut);
            return retVal;
        }
        /// <summary>
        /// kaveScanFile.
        /// </summary>
        public ResultCode kaveScanFile(string scanFileName, uint scanPriority, ScanningMode scanningMode,
                                       CleaningMode cleaningMode, uint scanTimeout, IntPtr userContext,
                                       out uint objectId, out KAV_RESULT result)
        {
            // Two separate slots: the first receives the object id and the second receives the
            // verdict, matching the order of the last two native parameters.
            IntPtr ptrOut1 = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(uint)));
            IntPtr ptrOut2 = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(uint)));
            ResultCode retVal = kaveScanFilePtr(scanFileName, scanPriority, scanningMode, cleaningMode, scanTimeout,
                                                userContext, ptrOut1, ptrOut2);
            // Both values are read before either slot is freed.
            objectId = (uint) Marshal.ReadInt32(ptrOut1);
            result = (KAV_RESULT)((uint) Marshal.ReadInt32(ptrOut2));
            Marshal.FreeHGlobal(ptrOut1);
            Marshal.FreeHGlobal(ptrOut2);
            return retVal;
        }

        /// <summary>
        /// Extended file scan export; it takes an extra HTTP info structure in addition to the
        /// plain scan arguments.
        /// </summary>
        private readonly kaveScanFileExW_t kaveScanFileExPtr;
        /// <summary>
        /// kaveScanFileEx.
        /// </summary>
        public ResultCode kaveScanFileEx(string scanFileName, [In]ref KAV_EXTRA_OBJECT_INFO_HTTP scanFileExtraInfo,
                                         uint scanPriority, ScanningMode scanningMode, CleaningMode cleaningMode, 
                                         uint scanTimeout, IntPtr userContext, IntPtr objectId, IntPtr result)
        {
            // The extra info structure is forwarded by reference to the native call, and the two
            // output pointers are passed through untouched.
            return kaveScanFileExPtr(scanFileName, ref scanFileExtraInfo, scanPriority, scanningMode, cleaningMode,
                                     scanTimeout, userContext, objectId, result);
        }
        /// <summary>
        /// kaveScanFileEx.
        /// </summary>
        public ResultCode kaveScanFileEx(string scanFileName, [In]ref KAV_EXTRA_OBJECT_INFO_HTTP scanFileExtraInfo,
                                         uint scanPriority, ScanningMode scanningMode, CleaningMode cleaningMode, 
                                         uint scanTimeout, IntPtr userContext, IntPtr objectId, out KAV_RESULT result)
        {
            // Allocates the verdict slot, the same as the plain kaveScanFile overload with out
            // result.
            IntPtr ptrOut = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(uint)));
            ResultCode retVal = kaveScanFileExPtr(scanFileName, ref scanFileExtraInfo, scanPriority, scanningMode,
                                                  cleaningMode, scanTimeout, userContext, objectId, ptrOut);
            // The 4 bytes are copied out as unsigned before the slot is released.
            result = (KAV_RESULT) ((uint) Marshal.ReadInt32(ptrOut));
            Marshal.FreeHGlobal(ptrOut);
            return retVal;
        }
        /// <summary>
        /// kaveScanFileEx.
        /// </summary>
        public ResultCode kaveScanFileEx(string scanFileName, [In]ref KAV_EXTRA_OBJECT_INFO_HTTP scanFileExtraInfo,
                                         uint scanPriority, ScanningMode scanningMode, CleaningMode cleaningMode, 
                                         uint scanTimeout, IntPtr userContext, out uint objectId, IntPtr result)
        {
            // Unmanaged slot for the object id; the verdict pointer stays the caller's own.
            IntPtr ptrOut = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(uint)));
            ResultCode retVal = kaveScanFileExPtr(scanFileName, ref scanFileExtraInfo, scanPriority, scanningMode,
                                                  cleaningMode, scanTimeout, userContext, ptrOut, result);
            // Copies the id out of the slot before it is freed on the next line.
            objectId = (uint) Marshal.ReadInt32(ptrOut);
            Marshal.FreeHGlobal(ptrOut);
            return retVal;
        }
        /// <summary>
        /// kaveScanFileEx.
        /// </summary>
        public ResultCode kaveScanFileEx(string scanFileName, [In]ref KAV_EXTRA_OBJECT_INFO_HTTP scanFileExtraInfo,
                                         uint scanPriority, ScanningMode scanningMode, CleaningMode cleaningMode, 
                                         uint scanTimeout, IntPtr userContext, out uint objectId, out KAV_RESULT result)
        {
            // Separate slots for id and verdict so each native output has its own storage.
            IntPtr ptrOut1 = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(uint)));
            IntPtr ptrOut2 = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(uint)));
            ResultCode retVal = kaveScanFileExPtr(scanFileName, ref scanFileExtraInfo, scanPriority, scanningMode,
                                                  cleaningMode, scanTimeout, userContext, ptrOut1, ptrOut2);
            // First slot gives the object id and the second gives the verdict.
            objectId = (uint) Marshal.ReadInt32(ptrOut1);
            result = (KAV_RESULT)((uint) Marshal.ReadInt32(ptrOut2));
            Marshal.FreeHGlobal(ptrOut1);
            Marshal.FreeHGlobal(ptrOut2);
            return retVal;
        }

        /// <summary>
        /// Memory-buffer scan export; the wrapper never copies the buffer, it only forwards the
        /// pointer and size.
        /// </summary>
        private readonly kaveScanMemory_t kaveScanMemoryPtr;
        /// <summary>
        /// kaveScanMemory.
        /// </summary>
        public ResultCode kaveScanMemory([In]IntPtr scanMemory, uint scanMemorySize, uint scanPriority,
                                         ScanningMode scanningMode, CleaningMode cleaningMode, uint scanTimeout,
                                         IntPtr userContext, IntPtr objectId, IntPtr result)
        {
            // scanMemory must stay valid for scanMemorySize bytes while the native call runs,
            // because only the pointer is handed over.
            return kaveScanMemoryPtr(scanMemory, scanMemorySize, scanPriority, scanningMode, cleaningMode,
                                     scanTimeout, userContext, objectId, result);
        }
        /// <summary>
        /// kaveScanMemory.
        /// </summary>
        public ResultCode kaveScanMemory([In]IntPtr scanMemory, uint scanMemorySize, uint scanPriority,
                                         ScanningMode scanningMode, CleaningMode cleaningMode, uint scanTimeout,
                                         IntPtr userContext, IntPtr objectId, out KAV_RESULT result)
        {
            // Verdict slot for the native call; the caller's buffer is not touched here.
            IntPtr ptrOut = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(uint)));
            ResultCode retVal = kaveScanMemoryPtr(scanMemory, scanMemorySize, scanPriority, scanningMode, cleaningMode,
                                                  scanTimeout, userContext, objectId, ptrOut);
            // Reads the verdict as unsigned, then the slot is released.
            result = (KAV_RESULT) ((uint) Marshal.ReadInt32(ptrOut));
            Marshal.FreeHGlobal(ptrOut);
            return retVal;
        }
        /// <summary>
        /// kaveScanMemory.
        /// </summary>
        public ResultCode kaveScanMemory([In]IntPtr scanMemory, uint scanMemorySize, uint scanPriority,
                                         ScanningMode scanningMode, CleaningMode cleaningMode, uint scanTimeout,
                                         IntPtr userContext, out uint objectId, IntPtr result)
        {
            // Only the object id is captured through a temporary slot in this overload.
            IntPtr ptrOut = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(uint)));
            ResultCode retVal = kaveScanMemoryPtr(scanMemory, scanMemorySize, scanPriority, scanningMode, cleaningMode,
                                                  scanTimeout, userContext, ptrOut, result);
            // Copies the id out before releasing its slot.
            objectId = (uint) Marshal.ReadInt32(ptrOut);
            Marshal.FreeHGlobal(ptrOut);
            return retVal;
        }
        /// <summary>
        /// kaveScanMemory.
        /// </summary>
        public ResultCode kaveScanMemory([In]IntPtr scanMemory, uint scanMemorySize, uint scanPriority,
                                         ScanningMode scanningMode, CleaningMode cleaningMode, uint scanTimeout,
                                         IntPtr userContext, out uint objectId, out KAV_RESULT result)
        {
            // Two slots, in the same order as the native output parameters: id first, then
            // verdict.
            IntPtr ptrOut1 = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(uint)));
            IntPtr ptrOut2 = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(uint)));
            ResultCode retVal = kaveScanMemoryPtr(scanMemory, scanMemorySize, scanPriority, scanningMode, cleaningMode,
                                                  scanTimeout, userContext, ptrOut1, ptrOut2);
            // Both outputs are copied before either slot is freed.
            objectId = (uint) Marshal.ReadInt32(ptrOut1);
            result = (KAV_RESULT) ((uint) Marshal.ReadInt32(ptrOut2));
            Marshal.FreeHGlobal(ptrOut1);
            Marshal.FreeHGlobal(ptrOut2);
            return retVal;
        }

        /// <summary>
        /// Memory scan export that also takes the HTTP extra info structure.
        /// </summary>
        private readonly kaveScanMemoryExW_t kaveScanMemoryExPtr;
        /// <summary>
        /// kaveScanMemoryEx.
        /// </summary>
        public ResultCode kaveScanMemoryEx([In]IntPtr scanMemory, uint scanMemorySize,
                                           [In]ref KAV_EXTRA_OBJECT_INFO_HTTP scanFileExtraInfo, uint scanPriority,
                                           ScanningMode scanningMode, CleaningMode cleaningMode, uint scanTimeout,
                                           IntPtr userContext, IntPtr objectId, IntPtr result)
        {
            // Buffer pointer, size and extra info go to native code unchanged; the caller keeps
            // the buffer alive during the call.
            return kaveScanMemoryExPtr(scanMemory, scanMemorySize, ref scanFileExtraInfo, scanPriority, scanningMode,
                                       cleaningMode, scanTimeout, userContext, objectId, result);
        }
        /// <summary>
        /// kaveScanMemoryEx.
        /// </summary>
        public ResultCode kaveScanMemoryEx([In]IntPtr scanMemory, uint scanMemorySize,
                                           [In]ref KAV_EXTRA_OBJECT_INFO_HTTP scanFileExtraInfo, uint scanPriority,
                                           ScanningMode scanningMode, CleaningMode cleaningMode, uint scanTimeout,
                                           IntPtr userContext, IntPtr objectId, out KAV_RESULT result)
        {
            // Allocates the verdict slot; objectId is still the caller's pointer.
            IntPtr ptrOut = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(uint)));
            ResultCode retVal = kaveScanMemoryExPtr(scanMemory, scanMemorySize, ref scanFileExtraInfo, scanPriority,
                                                    scanningMode, cleaningMode, scanTimeout, userContext, objectId,
                                                    ptrOut);
            // Unsigned reinterpretation of the 4 written bytes, then the slot is released.
            result = (KAV_RESULT) ((uint) Marshal.ReadInt32(ptrOut));
            Marshal.FreeHGlobal(ptrOut);
            return retVal;
        }
        /// <summary>
        /// kaveScanMemoryEx.
        /// </summary>
        public ResultCode kaveScanMemoryEx([In]IntPtr scanMemory, uint scanMemorySize,
                                           [In]ref KAV_EXTRA_OBJECT_INFO_HTTP scanFileExtraInfo, uint scanPriority,
                                           ScanningMode scanningMode, CleaningMode cleaningMode, uint scanTimeout,
                                           IntPtr userContext, out uint objectId, IntPtr result)
        {
            // Temporary slot for the object id only.
            IntPtr ptrOut = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(uint)));
            ResultCode retVal = kaveScanMemoryExPtr(scanMemory, scanMemorySize, ref scanFileExtraInfo, scanPriority,
                                                    scanningMode, cleaningMode, scanTimeout, userContext, ptrOut,
                                                    result);
            // Copies the id out before its slot is freed.
            objectId = (uint) Marshal.ReadInt32(ptrOut);
            Marshal.FreeHGlobal(ptrOut);
            return retVal;
        }
        /// <summary>
        /// kaveScanMemoryEx.
        /// </summary>
        public ResultCode kaveScanMemoryEx([In]IntPtr scanMemory, uint scanMemorySize,
                                           [In]ref KAV_EXTRA_OBJECT_INFO_HTTP scanFileExtraInfo, uint scanPriority,
                                           ScanningMode scanningMode, CleaningMode cleaningMode, uint scanTimeout,
                                           IntPtr userContext, out uint objectId, out KAV_RESULT result)
        {
            // Two slots for the two native outputs, id first and verdict second.
            IntPtr ptrOut1 = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(uint)));
            IntPtr ptrOut2 = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(uint)));
            ResultCode retVal = kaveScanMemoryExPtr(scanMemory, scanMemorySize, ref scanFileExtraInfo, scanPriority,
                                                    scanningMode, cleaningMode, scanTimeout, userContext, ptrOut1,
                                                    ptrOut2);
            // Both values are read before any memory is released.
            objectId = (uint) Marshal.ReadInt32(ptrOut1);
            result = (KAV_RESULT) ((uint) Marshal.ReadInt32(ptrOut2));
            Marshal.FreeHGlobal(ptrOut1);
            Marshal.FreeHGlobal(ptrOut2);
            return retVal;
        }

        /// <summary>
        /// URL check export; unlike the scan exports it takes no scanning, cleaning or timeout
        /// arguments.
        /// </summary>
        private readonly kaveCheckUrlW_t kaveCheckUrlPtr;
        /// <summary>
        /// kaveCheckUrl.
        /// </summary>
        public ResultCode kaveCheckUrl(string url, uint scanPriority, IntPtr userContext, IntPtr objectId,
                                       IntPtr result)
        {
            // Forwards the URL and both caller-owned output pointers as they are.
            return kaveCheckUrlPtr(url, scanPriority, userContext, objectId, result);
        }
        /// <summary>
        /// kaveCheckUrl.
        /// </summary>
        public ResultCode kaveCheckUrl(string url, uint scanPriority, IntPtr userContext, IntPtr objectId,
                                       out KAV_RESULT result)
        {
            // Verdict slot for the URL check.
            IntPtr ptrOut = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(uint)));
            ResultCode retVal = kaveCheckUrlPtr(url, scanPriority, userContext, objectId, ptrOut);
            // The verdict goes through uint, so its bit pattern survives the conversion to
            // KAV_RESULT.
            result = (KAV_RESULT) ((uint) Marshal.ReadInt32(ptrOut));
            Marshal.FreeHGlobal(ptrOut);
            return retVal;
        }
        /// <summary>
        /// kaveCheckUrl.
        /// </summary>
        public ResultCode kaveCheckUrl(string url, uint scanPriority, IntPtr userContext, out uint objectId,
                                       IntPtr result)
        {
            // Slot for the object id only; result is forwarded unchanged.
            IntPtr ptrOut = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(uint)));
            ResultCode retVal = kaveCheckUrlPtr(url, scanPriority, userContext, ptrOut, result);
            // Copies the id out before freeing the slot.
            objectId = (uint) Marshal.ReadInt32(ptrOut);
            Marshal.FreeHGlobal(ptrOut);
            return retVal;
        }
        /// <summary>
        /// kaveCheckUrl.
        /// </summary>
        public ResultCode kaveCheckUrl(string url, uint scanPriority, IntPtr userContext, out uint objectId,
                                       out KAV_RESULT result)
        {
            // Id slot first and verdict slot second, in native parameter order.
            IntPtr ptrOut1 = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(uint)));
            IntPtr ptrOut2 = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(uint)));
            ResultCode retVal = kaveCheckUrlPtr(url, scanPriority, userContext, ptrOut1, ptrOut2);
            // Both outputs are copied before the slots are released.
            objectId = (uint) Marshal.ReadInt32(ptrOut1);
            result = (KAV_RESULT) ((uint) Marshal.ReadInt32(ptrOut2));
            Marshal.FreeHGlobal(ptrOut1);
            Marshal.FreeHGlobal(ptrOut2);
            return retVal;
        }

        /// <summary>
        /// URL check export that also takes a KAV_EXTRA_URL_INFO structure.
        /// </summary>
        private readonly kaveCheckUrlExW_t kaveCheckUrlExPtr;
        /// <summary>
        /// kaveCheckUrlEx.
        /// </summary>
        public ResultCode kaveCheckUrlEx(string url, [In]ref KAV_EXTRA_URL_INFO urlExtraInfo, uint scanPriority,
                                         IntPtr userContext, IntPtr objectId, IntPtr result)
        {
            // The extra URL info is passed by reference; the two output pointers are the caller's
            // own.
            return kaveCheckUrlExPtr(url, ref urlExtraInfo, scanPriority, userContext, objectId, result);
        }
        /// <summary>
        /// kaveCheckUrlEx.
        /// </summary>
        public ResultCode kaveCheckUrlEx(string url, [In]ref KAV_EXTRA_URL_INFO urlExtraInfo, uint scanPriority,
                                         IntPtr userContext, IntPtr objectId, out KAV_RESULT result)
        {
            // Verdict slot; objectId is passed through untouched.
            IntPtr ptrOut = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(uint)));
            ResultCode retVal = kaveCheckUrlExPtr(url, ref urlExtraInfo, scanPriority, userContext, objectId, ptrOut);
            // Reads the verdict as unsigned before the slot is freed.
            result = (KAV_RESULT) ((uint) Marshal.ReadInt32(ptrOut));
            Marshal.FreeHGlobal(ptrOut);
            return retVal;
        }
        /// <summary>
        /// kaveCheckUrlEx.
        /// </summary>
        public ResultCode kaveCheckUrlEx(string url, [In]ref KAV_EXTRA_URL_INFO urlExtraInfo, uint scanPriority,
                                         IntPtr userContext, out uint objectId, IntPtr result)
        {
            // Temporary slot receiving only the object id.
            IntPtr ptrOut = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(uint)));
            ResultCode retVal = kaveCheckUrlExPtr(url, ref urlExtraInfo, scanPriority, userContext, ptrOut, result);
            // Copies the id out, then the slot is released.
            objectId = (uint) Marshal.ReadInt32(ptrOut);
            Marshal.FreeHGlobal(ptrOut);
            return retVal;
        }
        /// <summary>
        /// kaveCheckUrlEx.
        /// </summary>
        public ResultCode kaveCheckUrlEx(string url, [In]ref KAV_EXTRA_URL_INFO urlExtraInfo, uint scanPriority,
                                         IntPtr userContext, out uint objectId, out KAV_RESULT result)
        {
            // Two slots for id and verdict, in native parameter order.
            IntPtr ptrOut1 = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(uint)));
            IntPtr ptrOut2 = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(uint)));
            ResultCode retVal = kaveCheckUrlExPtr(url, ref urlExtraInfo, scanPriority, userContext, ptrOut1, ptrOut2);
            // Both values are copied out before freeing.
            objectId = (uint) Marshal.ReadInt32(ptrOut1);
            result = (KAV_RESULT) ((uint) Marshal.ReadInt32(ptrOut2));
            Marshal.FreeHGlobal(ptrOut1);
            Marshal.FreeHGlobal(ptrOut2);
            return retVal;
        }
        
        /// <summary>
        /// kaveWaitForAllScan.
        /// </summary>
        public readonly kaveWaitForAllScan_t kaveWaitForAllScan;
        
        /// <summary>
        /// kaveCancelAllScan.
        /// </summary>
        public readonly kaveCancelAllScan_t kaveCancelAllScan;
        
        /// <summary>
        /// kaveCancelScan.
        /// </summary>
        public readonly kaveCancelScan_t kaveCancelScan;
        
        /// <summary>
        /// kaveEnableAutoReload.
        /// </summary>
        public readonly kaveEnableAutoReload_t kaveEnableAutoReload;
        
        /// <summary>
        /// kaveIsEnabledAutoReload.
        /// </summary>
        public readonly kaveIsEnabledAutoReload_t kaveIsEnabledAutoReload;
        
        /// <summary>
        /// The export behind kaveRegisterProxySettings; callers reach it only through the guard
        /// below.
        /// </summary>
        private readonly kaveRegisterProxySettingsW_t kaveRegisterProxySettingsPtr;
        /// <summary>
        /// kaveRegisterProxySettings.
        /// </summary>
        public ResultCode kaveRegisterProxySettings(string context, uint settingsCount,
                                                    ref KAV_PROXY_SETTINGS proxySettingsArray)
        {
            // Only one KAV_PROXY_SETTINGS is passed by reference, so a count above 1 would let
            // native code read past that single structure. Such calls return E_INVALIDARG without
            // reaching the library; counts of 0 and 1 go through.
            if (settingsCount > 1)
                return ResultCode.E_INVALIDARG;
            // settingsCount and the single structure go to native code as given.
            return kaveRegisterProxySettingsPtr(context, settingsCount, ref proxySettingsArray);
        }
        
        /// <summary>
        /// kaveSetKsnSettings.
        /// </summary>
        public readonly kaveSetKsnSettings_t kaveSetKsnSettings;
        
        /// <summary>
        /// kaveGetKsnSettings.
        /// </summary>
        public readonly kaveGetKsnSettings_t kaveGetKsnSettings;
        
        /// <summary>
        /// kaveEnableKSN.
        /// </summary>
        public readonly kaveEnableKSN_t kaveEnableKSN;
        
        /// <summary>
        /// kaveIsEnabledKSN.
        /// </summary>
        public readonly kaveIsEnabledKSN_t kaveIsEnabledKSN;
        
        /// <summary>
        /// kaveSetEventFirstBytesBufferSize.
        /// </summary>
        public readonly kaveSetEventFirstBytesBufferSize_t kaveSetEventFirstBytesBufferSize;
        
        /// <summary>
        /// kaveGetEventFirstBytesBufferSize.
        /// </summary>
        public readonly kaveGetEventFirstBytesBufferSize_t kaveGetEventFirstBytesBufferSize;
        
        /// <summary>
        /// kaveEnableInprogressEvents.
        /// </summary>
        public readonly kaveEnableInprogressEvents_t kaveEnableInprogressEvents;
        
        /// <summary>
        /// kaveIsEnabledInprogressEvents.
        /// </summary>
        public readonly kaveIsEnabledInprogressEvents_t kaveIsEnabledInprogressEvents;
        
        /// <summary>
        /// kaveSetSettings.
        /// </summary>
        public readonly kaveSetSettings_t kaveSetSettings;
        
        /// <summary>
        /// kaveSetSettingsA.
        /// </summary>
        public readonly kaveSetSettingsA_t kaveSetSettingsA;
        
        /// <summary>
        /// kaveUpdateDatabases.
        /// </summary>
        public readonly kaveUpdateDatabases_t kaveUpdateDatabases;
        
        /// <summary>
        /// kaveLoadMonitor.
        /// </summary>
        public readonly kaveLoadMonitorW_t kaveLoadMonitor;
        
        /// <summary>
        /// kaveLoadMonitorA.
        /// </summary>
        public readonly kaveLoadMonitorA_t kaveLoadMonitorA;
        
        /// <summary>
        /// kaveUnloadMonitor.
        /// </summary>
        public readonly kaveUnloadMonitor_t kaveUnloadMonitor;
        
        /// <summary>
        /// kaveSetMonitorSettings.
        /// </summary>
        public readonly kaveSetMonitorSettings_t kaveSetMonitorSettings;
        
        /// <summary>
        /// kaveGetMonitorSettings.
        /// </summary>
        public readonly kaveGetMonitorSettings_t kaveGetMonitorSettings;

        /// <summary>
        /// kaveSetMonitorPorts.
        /// </summary>
        public readonly kaveSetMonitorPorts_t kaveSetMonitorPorts;

        /// <summary>
        /// kaveAddMonitorPorts.
        /// </summary>
        public readonly kaveAddMonitorPorts_t kaveAddMonitorPorts;

        /// <summary>
        /// kaveRemoveMonitorPorts.
        /// </summary>
        public readonly kaveRemoveMonitorPorts_t kaveRemoveMonitorPorts;

        /// <summary>
        /// kaveGetMonitorPorts.
        /// </summary>
        public readonly kaveGetMonitorPorts_t kaveGetMonitorPorts;

        /// <summary>
        /// kaveAddTrustedProcess.
        /// </summary>
        public readonly kaveAddTrustedProcessW_t kaveAddTrustedProcess;

        /// <summary>
        /// kaveRemoveTrustedProcess.
        /// </summary>
        public readonly kaveRemoveTrustedProcessW_t kaveRemoveTrustedProcess;

        /// <summary>
        /// kaveRemoveAllTrustedProcesses.
        /// </summary>
        public readonly kaveRemoveAllTrustedProcesses_t kaveRemoveAllTrustedProcesses;
        
        /// <summary>
        /// kaveQBSetStoragePath.
        /// </summary>
        public readonly kaveQBSetStoragePathW_t kaveQBSetStoragePath;
        
        /// <summary>
        /// kaveQBGetStoragePath.
        /// </summary>
        public readonly kaveQBGetStoragePathW_t kaveQBGetStoragePath;
        
        /// <summary>
        /// kaveQBGetUsedSpace.
        /// </summary>
        public readonly kaveQBGetUsedSpace_t kaveQBGetUsedSpace;
        
        /// <summary>
        /// kaveQBGetIds.
        /// </summary>
        public readonly kaveQBGetIds_t kaveQBGetIds;
        
        /// <summary>
        /// kaveQBGetObjectInfo.
        /// </summary>
        public readonly kaveQBGetObjectInfoW_t kaveQBGetObjectInfo;
        
        /// <summary>
        /// kaveQBRescanObject.
        /// </summary>
        public readonly kaveQBRescanObject_t kaveQBRescanObject;
        
        /// <summary>
        /// kaveQBRescanObjectEx.
        /// </summary>
        public readonly kaveQBRescanObjectExW_t kaveQBRescanObjectEx;
        
        /// <summary>
        /// kaveQBDeleteObject.
        /// </summary>
        public readonly kaveQBDeleteObject_t kaveQBDeleteObject;
        
        /// <summary>
        /// kaveQBRestoreObject.
        /// </summary>
        public readonly kaveQBRestoreObjectW_t kaveQBRestoreObject;

        /// <summary>
        /// kaveSetCallbackInterval.
        /// </summary>
        public readonly kaveSetCallbackInterval kaveSetCallbackInterval;

        /// <summary>
        /// kaveGetCallbackInterval.
        /// </summary>
        public readonly kaveGetCallbackInterval kaveGetCallbackInterval;

        /// <summary>
        /// kaveSetMaxDepth.
        /// </summary>
        public readonly kaveSetMaxDepth kaveSetMaxDepth;

        /// <summary>
        /// kaveGetMaxDepth.
        /// </summary>
        public readonly kaveGetMaxDepth kaveGetMaxDepth;

        /// <summary>
        /// This delegate takes the scanning and cleaning modes as raw uints, which is why the
        /// wrapper below casts them.
        /// </summary>
        private readonly kaveScanCriticalArea kaveScanCriticalAreaPtr;
        /// <summary>
        /// kaveScanCriticalArea.
        /// </summary>
        public ResultCode kaveScanCriticalArea(CRITICAL_AREA_TYPE enCriticalAreaType, uint dwScanPriority,
            ScanningMode dwScanningMode, CleaningMode dwCleaningMode, uint dwScanTimeout, IntPtr pUserContext,
            out uint pdwObjectID, out KAV_RESULT result)
        {
            // Two slots, the first for the object id and the second for the verdict.
            IntPtr ptrOut1 = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(uint)));
            IntPtr ptrOut2 = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(uint)));
            // The enum modes are cast to uint to match the delegate's raw parameter types; their
            // numeric values are passed unchanged.
            ResultCode retVal = kaveScanCriticalAreaPtr(enCriticalAreaType, dwScanPriority, (uint) dwScanningMode, (uint) dwCleaningMode, dwScanTimeout, pUserContext, ptrOut1, ptrOut2);
            // Id and verdict are read with the same signed-to-unsigned reinterpretation as the
            // other scan wrappers.
            pdwObjectID = (uint) Marshal.ReadInt32(ptrOut1);
            result = (KAV_RESULT) ((uint) Marshal.ReadInt32(ptrOut2));
            Marshal.FreeHGlobal(ptrOut1);
            Marshal.FreeHGlobal(ptrOut2);
            return retVal;
        }

        /// <summary>
        /// kavePreventInfectionOnShutdown.
        /// </summary>
        public readonly kavePreventInfectionOnShutdown kavePreventInfectionOnShutdown;

        /// <summary>
        /// kaveGetKsnInfo.
        /// </summary>
        public readonly kaveGetKsnInfo kaveGetKsnInfo;

        /// <summary>
        /// kaveRegisterPassword.
        /// </summary>
        public readonly kaveRegisterPassword_t kaveRegisterPassword;

        /// <summary>
        /// True from a successful constructor until FreeLibrary or the finalizer clears the handle;
        /// the delegate fields themselves are not reset then.
        /// </summary>
        public bool Loaded => m_sdkHandle != IntPtr.Zero;

        /// <summary>
        /// Keys are native export names passed to GetProcAddress and values are field names from
        /// nameof, so renaming a field updates its entry automatically. Each value must name a
        /// field of a delegate type, or SetFunctionByName throws. Loading resolves the entries in
        /// enumeration order and stops at the first missing export.
        /// </summary>
        private readonly Dictionary<string, string> m_funcDictionary = new Dictionary<string, string>
        {
            // функции для работы с демоном
            {"kavef52", nameof(kaveInitializeEx)},
            {"kavef53", nameof(kaveInitializeExA)},
            {"kavef03", nameof(kaveUninitialize)},
            {"kavef14", nameof(kaveGetDatabasesInfo)},
            {"kavef12", nameof(kaveGetLicenseInfo)},

            // функции для работы со сканером
            {"kavef04", nameof(kaveScanFilePtr)},
            {"kavef77", nameof(kaveScanFileExPtr)},
            {"kavef07", nameof(kaveScanMemoryPtr)},
            {"kavef81", nameof(kaveScanMemoryExPtr)},
            {"kavef75", nameof(kaveCheckUrlPtr)},
            {"kavef103", nameof(kaveCheckUrlExPtr)},
            {"kavef30", nameof(kaveWaitForAllScan)},
            {"kavef31", nameof(kaveCancelAllScan)},
            {"kavef32", nameof(kaveCancelScan)},
            {"kavef38", nameof(kaveEnableAutoReload)},
            {"kavef39", nameof(kaveIsEnabledAutoReload)},
            {"kavef86", nameof(kaveRegisterProxySettingsPtr)},
            {"kavef87", nameof(kaveSetKsnSettings)},
            {"kavef88", nameof(kaveGetKsnSettings)},
            {"kavef90", nameof(kaveEnableKSN)},
            {"kavef91", nameof(kaveIsEnabledKSN)},
            {"kavef202", nameof(kaveSetEventFirstBytesBufferSize)},
            {"kavef203", nameof(kaveGetEventFirstBytesBufferSize)},
            {"kavef204", nameof(kaveEnableInprogressEvents)},
            {"kavef205", nameof(kaveIsEnabledInprogressEvents)},
            {"kavef300", nameof(kaveSetSettings)},
            {"kavef301", nameof(kaveSetSettingsA)},
            {"kavef302", nameof(kaveUpdateDatabases)},

            // функции для работы с МП
            {"kavef33", nameof(kaveLoadMonitor)},
            {"kavef34", nameof(kaveLoadMonitorA)},
            {"kavef35", nameof(kaveUnloadMonitor)},
            {"kavef36", nameof(kaveSetMonitorSettings)},
            {"kavef37", nameof(kaveGetMonitorSettings)},
            {"kavef97", nameof(kaveSetMonitorPorts)},
            {"kavef98", nameof(kaveAddMonitorPorts)},
            {"kavef99", nameof(kaveRemoveMonitorPorts)},
            {"kavef100", nameof(kaveGetMonitorPorts)},
            {"kavef44", nameof(kaveAddTrustedProcess)},
            {"kavef46", nameof(kaveRemoveTrustedProcess)},
            {"kavef89", nameof(kaveRemoveAllTrustedProcesses)},

            // функции для работы с Карантином
            {"kavef55", nameof(kaveQBSetStoragePath)},
            {"kavef57", nameof(kaveQBGetStoragePath)},
            {"kavef59", nameof(kaveQBGetUsedSpace)},
            {"kavef60", nameof(kaveQBGetIds)},
            {"kavef61", nameof(kaveQBGetObjectInfo)},
            {"kavef63", nameof(kaveQBRescanObject)},
            {"kavef64", nameof(kaveQBDeleteObject)},
            {"kavef65", nameof(kaveQBRestoreObject)},
            {"kavef83", nameof(kaveQBRescanObjectEx)},

            // обработка событий
            {"kavef206", nameof(kaveSetCallbackInterval)},
            {"kavef207", nameof(kaveGetCallbackInterval)},

            // управление вложенностью
            {"kavef200", nameof(kaveSetMaxDepth)},
            {"kavef201", nameof(kaveGetMaxDepth)},

            // обработка критических областей
            {"kavef08", nameof(kaveScanCriticalAreaPtr)},

            {"kavef107", nameof(kavePreventInfectionOnShutdown)},

            {"kavef110", nameof(kaveGetKsnInfo)},

            {"kavef51", nameof(kaveRegisterPassword)}
        };

        /// <summary>
        /// Module handle returned by LoadLibraryEx; IntPtr.Zero means no library is held.
        /// </summary>
        private IntPtr m_sdkHandle = IntPtr.Zero;

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="pathToBin">Путь к dll.</param>
        public Wrapper(string pathToBin)
        {
            // Everything that can fail runs inside this try, so a partial load is undone by the
            // catch below.
            try
            {
                // A separator is added only when the folder is non-empty and has none: "C:\sdk"
                // becomes "C:\sdk\kave8.dll", "C:\sdk/" becomes "C:\sdk/kave8.dll", and "" leaves
                // the bare file name for the system search. A null pathToBin throws on Length and
                // lands in the catch.
                string dllPath = pathToBin;
                if (dllPath.Length > 0 && !dllPath.EndsWith(@"\") && !dllPath.EndsWith("/"))
                    dllPath += @"\";
                dllPath += @"kave8.dll";

                // With an absolute path this Win32 flag makes the library's own dependencies
                // resolve from its folder rather than from the process folder.
                NativeApi.LoadLibraryExFlags loadFlags = NativeApi.LoadLibraryExFlags.LoadWithAlteredSearchPath;
                m_sdkHandle = NativeApi.LoadLibraryEx(dllPath, IntPtr.Zero, loadFlags);

                // The error code is captured right after the failed load, before any other call
                // can overwrite it.
                if (m_sdkHandle == IntPtr.Zero)
                    throw new LoadLibraryException(Marshal.GetLastWin32Error(), dllPath);

                // Every export in the table must resolve; the first missing one throws and
                // abandons the whole load.
                foreach (var pair in m_funcDictionary)
                {
                    IntPtr ptr = NativeApi.GetProcAddress(m_sdkHandle, pair.Key);
                    if (ptr == IntPtr.Zero)
                        throw new GetProcAddressException(Marshal.GetLastWin32Error(), pair.Value, pair.Key);

                    // Converts the raw address into a delegate of the target field's own type and
                    // stores it.
                    SetFunctionByName(pair.Value, ptr);
                }
            }
            catch (Exception)
            {
                // Clears every mapped field, including ones never set, so no delegate from a
                // half-finished load is left behind.
                foreach (var pair in m_funcDictionary)
                    ClearFunctionByName(pair.Value);

                // The handle is freed only if the load itself succeeded and a later step failed.
                if (m_sdkHandle != IntPtr.Zero)
                {
                    NativeApi.FreeLibrary(m_sdkHandle);
                    m_sdkHandle = IntPtr.Zero;
                }

                // A bare throw rethrows the original exception with its stack trace, so callers
                // see the real LoadLibraryException, GetProcAddressException or other error.
                throw;
            }
        }

        /// <summary>
        /// Деструктор.
        /// </summary>
        ~Wrapper()
        {
            // Backstop for callers that never call FreeLibrary; it runs on the finalizer thread
            // and only releases the handle.
            if (m_sdkHandle != IntPtr.Zero)
            {
                NativeApi.FreeLibrary(m_sdkHandle);
                m_sdkHandle = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Выгружает dll.
        /// </summary>
        /// <returns>Результат выполнения.</returns>
        public bool FreeLibrary()
        {
            // Releasing an already released or never loaded handle is a no-op that still returns
            // true.
            try
            {
                if (m_sdkHandle != IntPtr.Zero)
                {
                    // Zeroing the handle afterwards keeps the finalizer and later calls from
                    // freeing the same module again.
                    NativeApi.FreeLibrary(m_sdkHandle);
                    m_sdkHandle = IntPtr.Zero;
                }

                return true;
            }
            catch
            {
                // Any exception from the release is swallowed and reported only as false.
                return false;
            }
        }

        /// <summary>
        /// Finds the field named by functionName through reflection, public or private, and assigns
        /// it a delegate built from the native address.
        /// </summary>
        private void SetFunctionByName(string functionName, IntPtr address)
        {
            FieldInfo fieldInfo = typeof(Wrapper).GetField(
                functionName,
                SearchFuncNameFlags);

            // A missing field means the table and the field declarations disagree, which is
            // reported as an internal error rather than a load failure.
            if (fieldInfo == null)
                throw new InternalLogicError($"SetFunctionByName: unknown function '{functionName}'.");

            // The field's declared type chooses the delegate signature, so that type must be a
            // delegate type that matches the native export.
            fieldInfo.SetValue(this, Marshal.GetDelegateForFunctionPointer(address, fieldInfo.FieldType));
        }

        /// <summary>
        /// Reverse of SetFunctionByName: looks the field up the same way and sets it to null.
        /// </summary>
        private void ClearFunctionByName(string functionName)
        {
            FieldInfo fieldInfo = typeof(Wrapper).GetField(
                functionName,
                SearchFuncNameFlags);

            // Same table-versus-field consistency check as in SetFunctionByName.
            if (fieldInfo == null)
                throw new InternalLogicError($"ClearFunctionByName: unknown function '{functionName}'.");

            fieldInfo.SetValue(this, null);
        }

        /// <summary>
        /// NonPublic is needed because the scan, URL, proxy and critical-area exports are stored in
        /// private fields; Instance matches their non-static declarations.
        /// </summary>
        private const BindingFlags SearchFuncNameFlags =
            BindingFlags.Instance |
            BindingFlags.Public   |
            BindingFlags.NonPublic|
            BindingFlags.GetField;

        // Exceptions
        public class LoadLibraryException : Exception
        {
            /// <summary>
            /// Win32 error code captured when the library failed to load.
            /// </summary>
            public readonly int win32Error;
            /// <summary>
            /// The full path that was passed to LoadLibraryEx, including the appended file name.
            /// </summary>
            public readonly string dllPath;

            /// <summary>
            /// No message is passed to the base Exception, so details are available only through
            /// the two public fields.
            /// </summary>
            public LoadLibraryException(int win32Error, string dllPath)
            {
                this.win32Error = win32Error;
                this.dllPath = dllPath;
            }
        }

        public class GetProcAddressException : Exception
        {
            /// <summary>
            /// Win32 error code captured after GetProcAddress returned zero.
            /// </summary>
            public readonly int win32Error;
            /// <summary>
            /// Field name from the table, i.e. the managed name the export was meant to fill.
            /// </summary>
            public readonly string funcAlias;
            /// <summary>
            /// The export name that was looked up in the library.
            /// </summary>
            public readonly string funcNativeName;

            public GetProcAddressException(int win32Error, string funcAlias, string funcNativeName)
            {
                this.win32Error = win32Error;
                this.funcAlias = funcAlias;
                this.funcNativeName = funcNativeName;
            }
        }

        public class InternalLogicError : Exception
        {
            /// <summary>
            /// Carries a text message, unlike the two load exceptions above, because it reports a
            /// mismatch inside this class rather than a native failure.
            /// </summary>
            public InternalLogicError(string Message) : base(Message)
            { }
        }
    }
}
