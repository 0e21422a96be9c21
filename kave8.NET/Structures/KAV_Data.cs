using kavsdk8l3.Enums;
using System;
using System.Runtime.InteropServices;

namespace kavsdk8l3.Structures
{

    /// <summary>
    /// Параметры монитора файловой системы.
    /// Структура используется в каждой функции KAV_Monitor_... для 
    /// задания параметров, с которыми запускается монитор и передачи исходного кода сканера
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)] // важно
    public struct KAV_WEB_MONITOR_SETTINGS2
    {
        /// <summary>
        /// Pack = 1 removes padding, so the 2-byte reserved field is followed directly by the
        /// folder pointer with no alignment gap. Removing the pack setting would shift the pointer
        /// and misread it on the native side.
        /// </summary>
        public KAV_MONITOR_SETTINGS s;

        /// <summary>
        /// Дополнительные флаги
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint dwFlags;

        /// <summary>
        ///	Таймаут (в миллисекундах) ответа сторожа на запрос KAV_Monitor_ProcessEx.
        ///  Если величина 0 - используется таймаут по умолчанию равный 1000 мс.
        /// Ответ сканера должен быть получен за время не более dwTimeout миллисекунд, отсчитывая 
        /// от момента вызова функции KAV_Monitor_ProcessEx.
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint dwTimeout;

        /// <summary>
        /// Зарезервировано. Должно быть равно 0.
        /// </summary>
        [MarshalAs(UnmanagedType.U2)]
        public readonly short cReserved;


        /// <summary>
        /// Путь до папки, в которой лежат шаблоны запросов proxy-сервера
        /// Поддерживается от версии 8.0
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pTemplateFolder;
    }

    /// <summary>
    /// Параметры монитора файловой системы.
    /// Структура используется в каждой функции KAV_Monitor_... для 
    /// задания параметров, с которыми запускается монитор и передачи исходного кода сканера
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 34, CharSet = CharSet.Unicode)] // важно
    public struct KAV_WEB_MONITOR_SETTINGS3
    {
        /// <summary>
        /// The offsets assume KAV_MONITOR_SETTINGS takes exactly 12 bytes. The sum works out as 12
        /// + 4 (flags) + 4 (timeout) + 2 (reserved) = 22 for the folder pointer, then 22 + 4 = 26
        /// for the mode and 26 + 4 = 30 for the scan timeout. That ends at 34, which is the
        /// declared Size, so changing any field width means moving every later offset and the Size
        /// together.
        /// </summary>
        [FieldOffset(0)]
        public KAV_MONITOR_SETTINGS s;

        /// <summary>
        /// Дополнительные флаги
        /// </summary>
        [FieldOffset(12)]
        [MarshalAs(UnmanagedType.U4)] 
        public uint dwFlags;

        /// <summary>
        ///	Таймаут (в миллисекундах) ответа сторожа на запрос KAV_Monitor_ProcessEx.
        ///  Если величина 0 - используется таймаут по умолчанию равный 1000 мс.
        /// Ответ сканера должен быть получен за время не более dwTimeout миллисекунд, отсчитывая 
        /// от момента вызова функции KAV_Monitor_ProcessEx.
        /// </summary>
        [FieldOffset(16)]
        [MarshalAs(UnmanagedType.U4)]
        public uint dwTimeout;

        /// <summary>
        /// Зарезервировано. Должно быть равно 0.
        /// </summary>
        [FieldOffset(20)]
        [MarshalAs(UnmanagedType.U2)]
        public readonly short cReserved;

        /// <summary>
        /// Путь до папки, в которой лежат шаблоны запросов proxy-сервера
        /// Поддерживается от версии 8.0
        /// </summary>
        [FieldOffset(22)]
        public IntPtr pTemplateFolder;


       /// <summary>
       /// Режим сканирования данных по умолчанию.
       /// По умолчанию, должно быть SM_UNSYNCHRONIZED.
       /// </summary>
        [FieldOffset(26)]
        [MarshalAs(UnmanagedType.U4)]
        public ScanningMode dwScanningMode;


        /// <summary>
        ///Таймаут (в миллисекундах) ответа сканера на запрос.
        ///Использовется, если значение структуры dwScanningMode равно SM_SYNCHRONIZED.
        ///Ответ сканера должен быть получен за время не более dwScanTimeout миллисекунд, отсчитывая от 
        ///момента вызова функции KAV_Monitor_ProcessEx.
        ///Если в течение этого времени фоновый монитор не получил ответ сканера, считается что проверка успешна.
        ///По умолчанию значение таймаута 1000 мс.
        /// </summary>
        [FieldOffset (30)]
        [MarshalAs(UnmanagedType.U4)]
        public uint dwScanTimeout;
        };
 
    /// <summary>
    /// This has the same field order as KAV_WEB_MONITOR_SETTINGS3, but the layout is sequential and
    /// packed, and the template folder is sent as an ANSI string instead of a raw Unicode pointer.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)] // важно
    public struct KAV_WEB_MONITOR_SETTINGS3A
    {
        /// <summary>
        /// The reserved field is a char marshalled as U2, keeping it at 2 bytes so the fields after
        /// it stay at the same offsets as in the explicit layout.
        /// </summary>
        public KAV_MONITOR_SETTINGS s;

        /// <summary>
        /// Дополнительные флаги
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint dwFlags;

        /// <summary>
        ///	Таймаут (в миллисекундах) ответа сторожа на запрос KAV_Monitor_ProcessEx.
        ///  Если величина 0 - используется таймаут по умолчанию равный 1000 мс.
        /// Ответ сканера должен быть получен за время не более dwTimeout миллисекунд, отсчитывая 
        /// от момента вызова функции KAV_Monitor_ProcessEx.
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint dwTimeout;

        /// <summary>
        /// Зарезервировано. Должно быть равно 0.
        /// </summary>
        [MarshalAs(UnmanagedType.U2)]
        public readonly char cReserved;

        /// <summary>
        /// Путь до папки, в которой лежат шаблоны запросов proxy-сервера
        /// Поддерживается от версии 8.0
        /// </summary>
        [MarshalAs(UnmanagedType.LPStr)]
        public string pTemplateFolder;


        /// <summary>
        /// Режим сканирования данных по умолчанию.
        /// По умолчанию, должно быть SM_UNSYNCHRONIZED.
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public ScanningMode dwScanningMode;


        /// <summary>
        ///Таймаут (в миллисекундах) ответа сканера на запрос.
        ///Использовется, если значение структуры dwScanningMode равно SM_SYNCHRONIZED.
        ///Ответ сканера должен быть получен за время не более dwScanTimeout миллисекунд, отсчитывая от 
        ///момента вызова функции KAV_Monitor_ProcessEx.
        ///Если в течение этого времени фоновый монитор не получил ответ сканера, считается что проверка успешна.
        ///По умолчанию значение таймаута 1000 мс.
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public uint dwScanTimeout;
    };




}
