using System;
using System.Runtime.InteropServices;

using RalriNia.Model;
using RalriNia.Model.Garbage;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;
using RalriNia.Controller.Utilities;
using RalriNia.View.Pages;
using RalriNia.Controller.Services;

namespace RalriNia.Controller.Cleaners.Explorer
{
    public class OneDriveUtility
    {
        #region DLL methods
        // Используем DllImport для вызова необходимых нативных методов из Windows API 

        // Метод для установки атрибутов файла (например, для закрепления или откепления файла)
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern bool SetFileAttributes(string lpFileName, FileAttributes dwFileAttributes);

        // Метод для получения информации о файле
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern bool GetFileAttributesEx(string lpFileName, GET_FILEEX_INFO_LEVELS fInfoLevelId, out WIN32_FILE_ATTRIBUTE_DATA lpFileInformation);

        // Перечисление атрибутов файлов и директорий
        [Flags]
        private enum FileAttributes : uint
        {
            ReadOnly = 0x1,                    // Только для чтения
            Hidden = 0x2,                      // Скрытый файл
            System = 0x4,                      // Системный файл
            Directory = 0x10,                  // Директория
            Archive = 0x20,                    // Архивируемый файл
            Device = 0x40,                     // Устройство
            Normal = 0x80,                     // Нормальный файл
            Temporary = 0x100,                 // Временный файл
            SparseFile = 0x200,                // Разреженный файл
            ReparsePoint = 0x400,              // Точка повторного разбора
            Compressed = 0x800,                // Сжатый файл
            Offline = 0x1000,                  // Файл в автономном режиме
            NotContentIndexed = 0x2000,        // Файл не индексируется
            Encrypted = 0x4000,                // Зашифрованный файл
            IntegrityStream = 0x8000,          // Поток целостности
            Virtual = 0x10000,                 // Виртуальный файл
            NoScrubData = 0x20000,             // Не очищать данные
            EA = 0x40000,                      // Доступ по атрибутам
            /// <summary>
            /// Pinned, Unpinned and RecallOnDataAccess are the cloud-file placeholder states used
            /// for online-only and always-available files.
            /// </summary>
            Pinned = 0x80000,                  // Файл закреплен
            Unpinned = 0x100000,               // Файл не закреплен
            RecallOnDataAccess = 0x400000,     // Вызов файла по требованию
            RecallOnOpen = 0x40000,            // Вызов файла при открытии
        }

        // Перечисление уровней получения информации о файлах
        private enum GET_FILEEX_INFO_LEVELS
        {
            GetFileExInfoStandard,             // Стандартная информация о файле
            GetFileExMaxInfoLevel              // Максимальный уровень информации
        }

        // Структура для хранения информации об атрибутах файла
        private struct WIN32_FILE_ATTRIBUTE_DATA
        {
            /// <summary>
            /// The field order and sizes must match the native WIN32_FILE_ATTRIBUTE_DATA layout,
            /// since the struct is filled by GetFileAttributesEx.
            /// </summary>
            public FileAttributes dwFileAttributes;            // Атрибуты файла
            public System.Runtime.InteropServices.ComTypes.FILETIME ftCreationTime;   // Время создания файла
            public System.Runtime.InteropServices.ComTypes.FILETIME ftLastAccessTime;  // Время последнего доступа
            public System.Runtime.InteropServices.ComTypes.FILETIME ftLastWriteTime;   // Время последней записи
            public uint nFileSizeHigh;                        // Высокий порядок размера файла
            public uint nFileSizeLow;                         // Низкий порядок размера файла
        }

        #endregion DLL methods

        /// <summary>
        /// Each item's Name is used as the full file path. The list is cleared at the end even when
        /// some files were skipped or failed.
        /// </summary>
        public void ClearItems(GarbageResult garbageResult)
        {
            foreach (GarbageFile item in garbageResult.garbageItems)
            {
                SetFileToOnlineOnly(item.Name, garbageResult);
                Application.Current.Dispatcher.Invoke(() =>
                {
                    garbageResult.progressBar.Value += garbageResult.countOnePercent;
                });
            }
            garbageResult.garbageItems.Clear();
        }

        public bool SetFileToOnlineOnly(string path, GarbageResult garbageResult)
        {
            try
            {
                // Получаем атрибуты файла
                if (GetFileAttributesEx(path, GET_FILEEX_INFO_LEVELS.GetFileExInfoStandard, out WIN32_FILE_ATTRIBUTE_DATA fileAttributes))
                {
                    // Проверяем, закреплен ли файл
                    if ((fileAttributes.dwFileAttributes & FileAttributes.Pinned) == FileAttributes.Pinned ||
                        (fileAttributes.dwFileAttributes & FileAttributes.Unpinned) == FileAttributes.Unpinned ||
                        (fileAttributes.dwFileAttributes & FileAttributes.RecallOnDataAccess) == FileAttributes.RecallOnDataAccess)
                        return false; // Если файл уже закреплен, ничего не делаем

                    // In analysis mode nothing is written; true only means the file could be
                    // switched to online-only.
                    if (garbageResult.IsClearingMode)
                    {
                        // Добавляем атрибуты открепления
                        FileAttributes newFileAttributes = fileAttributes.dwFileAttributes | FileAttributes.Unpinned | FileAttributes.RecallOnDataAccess;

                        // Устанавливаем новый атрибут файла
                        if (!SetFileAttributes(path, newFileAttributes))
                        {
                            // SetLastError is on, so Marshal.GetLastWin32Error could give the
                            // failure code here.
                            LoggerService.LogInfo("Failed to set attributes for file: " + path);
                            return false;
                        }
                    }

                    return true;
                }
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
            catch (IOException)
            {
                return false;
            }
            catch (Exception ex)
            {
                LoggerService.LogError(ex, "Error setting file attributes in Onedrive: " + path);
                return false;
            }
        }
    }
}
