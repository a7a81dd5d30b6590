using RalriNia.Controller.Cleaners.Explorer;
using RalriNia.Controller.Services;
using RalriNia.Model;
using RalriNia.Model.Enums;
using RalriNia.Model.Garbage;
using System;
using System.Collections.Generic;
using System.IO;

namespace RalriNia.Controller.Utilities
{
    public class FileUtility
    {
        public void DeleteByPath(string basePath, string relativePath, DeleteMode deleteMode, GarbageDirectoryService service) => throw new NotImplementedException();
        public void ClearJsonByKey(string basePath, string filePattern, string keyPath, GarbageDirectoryService service) => throw new NotImplementedException();
        public void ClearTempFolder(string path, GarbageDirectoryService service) => throw new NotImplementedException();
        public void OneDriveClearing(string path, GarbageDirectoryService service, OneDriveUtility oneDrive) => throw new NotImplementedException();
        public GarbageDirectory GetDirectoryStructure(DirectoryInfo directory, int maxDepth, GarbageDirectory parent) => throw new NotImplementedException();
        public void DeleteFile(string fullPath, GarbageDirectoryService service) => throw new NotImplementedException();
        public string FormatFileSize(long bytes) => throw new NotImplementedException();
        public void ClearIsCheckedItems(List<GarbageFile> items, GarbageResult garbageResult, GarbageDirectoryService service) => throw new NotImplementedException();
    }
}
