/*
 * Reads a file's XMP metadata once, in the constructor, through the native GetXmp export, and
 * exposes it read-only. GetXmp is called twice: first to learn the size, then to fill a buffer of
 * that size. The metadata and isValid are set only if the first call succeeds, and any exception
 * leaves both unset.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

// 此 DLL 将写入所需的接口

namespace XMPDriver
{
    public class Driver
    {
        #region Win32 API
        [DllImport("fsxmp.dll", EntryPoint = "GetXmp", CharSet = CharSet.Ansi)]
        private static extern bool GetXmp(string filePath, StringBuilder xmp, ref int byteReaded);
        #endregion

        private string filePath;
        private string metadata;
        private bool isvalid;

        public Driver(string filePath)
        {
            this.filePath = filePath;
            try
            {
                int count = 0;
                // A null buffer asks only for the length, which comes back through the ref count.
                if (GetXmp(filePath, null, ref count))
                {
                    StringBuilder strBuilder = new StringBuilder();
                    strBuilder.Capacity = count;
                    // This call's return value is not checked, so metadata holds whatever the
                    // buffer received.
                    GetXmp(filePath, strBuilder, ref count);
                    this.metadata = strBuilder.ToString();
                    isvalid = true;
                }
            }
            catch
            {
            }
        }

        #region 属性

        public bool isValid
        {
            get { return isvalid; }
        }

        #endregion

        #region 方法
        /// <summary>
        /// 获取指定的属性
        /// </summary>
        /// <param name="key">名称</param>
        /// <returns></returns>
        public string GetProperty(string key)
        {
            // The match ignores case, so "Metadata" also works; a null key throws here.
            if (key.ToLower() == "metadata")
            {
                return metadata;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 设置属性
        /// </summary>
        /// <param name="key">名称</param>
        /// <param name="value">值</param>
        /// <returns></returns>
        public bool SetProperty(string key, string value)
        {
            // Always returns false and stores nothing.
            return false;
        }

        /// <summary>
        /// 提交保存
        /// </summary>
        /// <returns></returns>
        public bool Commit()
        {
            // Always returns false; nothing is written.
            return false;
        }
        #endregion
    }
}
