/*
 * Wraps the kernel32 named file-mapping calls to pass byte blocks between processes.
 * readSharedMemory opens an existing mapping by name, maps it and copies it out. It leaves the
 * handle and view open so that resetSharedMemory can write changed bytes back into the same view
 * before closeSharedMemory releases both. writeSharedMemory creates a new mapping backed by the
 * paging file, copies the bytes in and keeps the handle for the life of the process. Each method
 * checks isSupported first, so no native call is attempted outside Windows.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace GameBase
{
    // Windows 命名共享内存（与平台入口程序交换登录数据）。
    // 其他系统上没有命名共享内存：读写都返回 false，和入口程序不在时一样。
    public class FileMapping
    {
        private const uint FILE_MAP_WRITE = 0x0002;
        private const uint FILE_MAP_READ = 0x0004;
        private const uint PAGE_READWRITE = 0x04;
        /// <summary>
        /// The Win32 handle value -1, passed as hFile so that CreateFileMapping backs the mapping
        /// with the system paging file instead of a disk file.
        /// </summary>
        private static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

        // 本进程创建的共享内存要一直开着，等对方读取。
        private static List<IntPtr> g_CreatedMappings = new List<IntPtr>();

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern IntPtr OpenFileMapping(uint dwDesiredAccess, bool bInheritHandle, string lpName);

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern IntPtr CreateFileMapping(IntPtr hFile, IntPtr lpAttributes, uint flProtect,
                                                       uint dwMaximumSizeHigh, uint dwMaximumSizeLow, string lpName);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr MapViewOfFile(IntPtr hFileMappingObject, uint dwDesiredAccess,
                                                   uint dwFileOffsetHigh, uint dwFileOffsetLow, UIntPtr dwNumberOfBytesToMap);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool UnmapViewOfFile(IntPtr lpBaseAddress);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr hObject);

        /// <summary>
        /// Checked before any DllImport call; P/Invoke resolves kernel32 only at the first call, so
        /// other systems never try to load it.
        /// </summary>
        private static bool isSupported
        {
            get { return RuntimeInformation.IsOSPlatform(OSPlatform.Windows); }
        }

        // 打开已有的共享内存，读出 size 个字节。成功时 hMapping/pView 要用 closeSharedMemory 关闭。
        public static bool readSharedMemory(string name, uint size, out byte[] bytes, out IntPtr hMapping, out IntPtr pView, out uint fileSize)
        {
            bytes = null;
            hMapping = IntPtr.Zero;
            pView = IntPtr.Zero;
            fileSize = 0;
            // An empty name or a zero size fails at once, with all out values left zeroed.
            if (!isSupported || string.IsNullOrEmpty(name) || size == 0)
            {
                return false;
            }

            hMapping = OpenFileMapping(FILE_MAP_READ | FILE_MAP_WRITE, false, name);
            if (hMapping == IntPtr.Zero)
            {
                return false;
            }
            // If mapping the view fails, the handle is closed again, so a false result leaves
            // nothing open.
            pView = MapViewOfFile(hMapping, FILE_MAP_READ | FILE_MAP_WRITE, 0, 0, new UIntPtr(size));
            if (pView == IntPtr.Zero)
            {
                CloseHandle(hMapping);
                hMapping = IntPtr.Zero;
                return false;
            }

            bytes = new byte[size];
            Marshal.Copy(pView, bytes, 0, (int)size);
            // fileSize records the mapped length, so resetSharedMemory never writes past the view.
            fileSize = size;
            return true;
        }

        // 把数据写回已打开的共享内存。
        public static void resetSharedMemory(IntPtr hMapping, IntPtr pView, byte[] bytes, uint fileSize)
        {
            if (!isSupported || pView == IntPtr.Zero || null == bytes)
            {
                return;
            }
            // Writes at most fileSize bytes: 10 bytes into an 8-byte view copy only the first 8,
            // and a shorter array overwrites only the start of the view.
            int count = (int)Math.Min((uint)bytes.Length, fileSize);
            Marshal.Copy(bytes, 0, pView, count);
        }

        public static void closeSharedMemory(IntPtr hMapping, IntPtr pView)
        {
            if (!isSupported)
            {
                return;
            }
            if (pView != IntPtr.Zero)
            {
                UnmapViewOfFile(pView);
            }
            if (hMapping != IntPtr.Zero)
            {
                CloseHandle(hMapping);
            }
        }

        // 创建命名共享内存并写入数据。
        public static bool writeSharedMemory(string name, byte[] bytes)
        {
            if (!isSupported || string.IsNullOrEmpty(name) || null == bytes || bytes.Length == 0)
            {
                return false;
            }

            // The mapping is exactly as large as the array; for example, 300 bytes give a 300-byte
            // mapping.
            IntPtr hMapping = CreateFileMapping(INVALID_HANDLE_VALUE, IntPtr.Zero, PAGE_READWRITE, 0, (uint)bytes.Length, name);
            if (hMapping == IntPtr.Zero)
            {
                return false;
            }
            IntPtr pView = MapViewOfFile(hMapping, FILE_MAP_WRITE, 0, 0, new UIntPtr((uint)bytes.Length));
            if (pView == IntPtr.Zero)
            {
                CloseHandle(hMapping);
                return false;
            }
            Marshal.Copy(bytes, 0, pView, bytes.Length);
            // The view is no longer needed after the copy, but the handle must stay open, because
            // a named mapping disappears once its last handle is closed.
            UnmapViewOfFile(pView);
            g_CreatedMappings.Add(hMapping);
            return true;
        }
    }
}
