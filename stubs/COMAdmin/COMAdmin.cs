// 替身：代替 Windows 的 COM+ 管理目录（COMAdmin 互操作），本机没有 COM+。
// 只有 "Applications" 集合，存于环境变量 COMADMIN_CATALOG 指定的文本文件，每行一个应用：Name=True 或 Name=False（IsEnabled）。
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace COMAdmin
{
    /// <summary>
    /// collectionName is ignored in this stub, which always returns the file-backed application
    /// list; the real catalog returns the collection with the given name.
    /// </summary>
    public class COMAdminCatalog
    {
        public object GetCollection(string collectionName)
        {
            return new COMAdminCatalogCollection(Environment.GetEnvironmentVariable("COMADMIN_CATALOG"));
        }
    }

    public class COMAdminCatalogCollection
    {
        private readonly string catalogFile;
        private readonly List<COMAdminCatalogObject> items = new List<COMAdminCatalogObject>();

        public COMAdminCatalogCollection(string catalogFile)
        {
            this.catalogFile = catalogFile;
        }

        public void Populate()
        {
            items.Clear();
            foreach (string line in File.ReadAllLines(catalogFile))
            {
                int split = line.LastIndexOf('=');
                items.Add(new COMAdminCatalogObject(line.Substring(0, split), line.Substring(split + 1)));
            }
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }

        /// <summary>
        /// This stub returns nothing, whereas the real SaveChanges returns the number of changed
        /// objects.
        /// </summary>
        public void SaveChanges()
        {
            List<string> lines = new List<string>();
            foreach (COMAdminCatalogObject item in items)
            {
                lines.Add(item.Name + "=" + item.IsEnabled);
            }
            File.WriteAllLines(catalogFile, lines);
        }
    }

    public class COMAdminCatalogObject
    {
        public COMAdminCatalogObject(string name, object isEnabled)
        {
            Name = name;
            IsEnabled = isEnabled;
        }

        public string Name { get; }

        public object IsEnabled { get; private set; }

        public void set_Value(string propertyName, object value)
        {
            if (propertyName != "IsEnabled")
            {
                throw new NotSupportedException(propertyName);
            }
            IsEnabled = value;
        }
    }
}
