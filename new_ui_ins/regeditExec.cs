/*
 * Wraps HKEY_LOCAL_MACHINE registry operations as static helpers: creating a key, writing a named
 * or default value, deleting a key, testing whether a key or value exists, and reading values or
 * subkey names. Paths are relative to LocalMachine. Where an operation must act through the
 * parent, the path is split at the last backslash into a parent path and a child name. editReg and
 * deleteReg call ifExistRegFolder first, so a missing key gives false rather than an exception.
 * Every method catches any exception and returns false, an empty string or an empty array.
 */
using Microsoft.Win32;
using SnmpSharpNet;
using System;

using System.Net.NetworkInformation;
using System.Net.Sockets;

using System.Windows.Forms;
using System.Management;
using System.IO.Ports;

//注册表处理
namespace new_ui_ins
{
    class regeditExec
    {
        /// <summary>
        /// 创建注册表文件夹
        /// </summary>
        /// <param name="folder"></param>
        /// <returns></returns>
        public static bool createRegFolder(string folder)
        {
            try
            {

                // Splits at backslashes, e.g. SOFTWARE\A\B gives dirname B and pdir SOFTWARE\A\
                // with the trailing separator kept.
                string[] s1s = folder.Split('\\');
                string dirname = s1s[s1s.Length - 1];
                string pdir = folder.Substring(0, folder.Length - dirname.Length);

                #region 空文件创建
                // OpenSubKey returns null when the parent is missing, so the next line throws and
                // the method returns false. CreateSubKey simply opens a child that already exists,
                // so that case also returns true.
                RegistryKey rgp = Registry.LocalMachine.OpenSubKey(pdir, true);
                rgp.CreateSubKey(dirname).Close();
                rgp.Close();//文件生成但是没写数据
                Registry.LocalMachine.Close();
                #endregion
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 创建注册表Key和Value
        /// </summary>
        /// <param name="folder"></param>
        /// <returns></returns>
        public static bool createRegKV(string folder, string key, string valu, RegistryValueKind v_type)
        {
            try
            {

                #region 空文件创建
                // The key must already exist, since this method does not create it; call
                // createRegFolder first for a new path, otherwise rgp is null and the method
                // returns false.
                RegistryKey rgp = Registry.LocalMachine.OpenSubKey(folder, true);
                //创建key value键值对
                //写入值
                rgp.SetValue(key, valu, v_type);
                rgp.Close();
                Registry.LocalMachine.Close();
                #endregion
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }



        /// <summary>
        /// 编辑文件夹下的键值对数值
        /// </summary>
        /// <param name="keyfolder"></param>
        /// <param name="v_value"></param>
        /// <param name="v_type"></param>
        /// <returns></returns>
        public static bool editReg(string keyfolder, string v_value, RegistryValueKind v_type)
        {
            try
            {
                if (ifExistRegFolder(keyfolder))//查询软件目录是否存在
                {
                    //写入默认值
                    RegistryKey rgp = Registry.LocalMachine.OpenSubKey(keyfolder, true);
                    rgp.SetValue("", v_value, v_type);
                    rgp.Close();
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }




        /// <summary>
        /// 删除Reg注册表
        /// </summary>
        /// <param name="keyfolder"></param>
        /// <returns></returns>
        public static bool deleteReg(string keyfolder)
        {
            try
            {
                if (ifExistRegFolder(keyfolder))
                {
                    string[] s1s = keyfolder.Split('\\');
                    string dirname = s1s[s1s.Length - 1];
                    string pdir = keyfolder.Substring(0, keyfolder.Length - dirname.Length);

                    RegistryKey subkey = Registry.LocalMachine.OpenSubKey(pdir, true);
                    // throwOnMissingSubKey is true, and DeleteSubKey also refuses a key that has
                    // child keys, so either case throws and yields false.
                    subkey.DeleteSubKey(dirname, true);
                    subkey.Close();
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 判断注册表文件夹是否存在
        /// </summary>
        /// <param name="keyall"></param>
        /// <returns></returns>
        public static bool ifExistRegFolder(string keyall)
        {
            try
            {
                bool flag = false;
                string[] s1s = keyall.Split('\\');
                string dirname = s1s[s1s.Length - 1];
                string pdir = keyall.Substring(0, keyall.Length - dirname.Length);
                // The child is found by listing the parent's subkey names rather than opening it
                // directly. Names are compared case-insensitively through ToUpper, e.g. software
                // matches SOFTWARE.
                RegistryKey allkey = Registry.LocalMachine.OpenSubKey(pdir);
                string[] tabnames = allkey.GetSubKeyNames();
                for (int i = 0; i < tabnames.Length; i++)
                {
                    if (tabnames[i].ToUpper().Equals(dirname.ToUpper()))
                    {
                        flag = true;
                        break;
                    }
                }
                allkey.Close();
                return flag;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 判断key-subkey是否存在
        /// </summary>
        /// <param name="keyall"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static bool ifExistRegKV(string keyall, string key)
        {
            try
            {
                bool flag = false;

                RegistryKey allkey = Registry.LocalMachine.OpenSubKey(keyall);
                // Value names are compared the same case-insensitive way. A missing key leaves
                // allkey null, so the next line throws and the method returns false.
                string[] tabnames = allkey.GetValueNames();
                for (int i = 0; i < tabnames.Length; i++)
                {
                    if (tabnames[i].ToUpper().Equals(key.ToUpper()))
                    {
                        flag = true;
                        break;
                    }
                }
                allkey.Close();
                return flag;
            }
            catch (Exception)
            {

                return false;
            }
        }


        /// <summary>
        /// 获得USB端口名（USB加三位编号）
        /// </summary>
        /// <param name="key"></param>
        /// <param name="subkey"></param>
        /// <returns></returns>
        public static string getValuefromReg(string key, string subkey)
        {
            try
            {
                //1 ,打开读取
                    RegistryKey root = Registry.LocalMachine.OpenSubKey(key);
                    Object value = root.GetValue(subkey);
                    root.Close();
                    // A missing value leaves value null and throws here. The text must parse as a
                    // 16-bit integer and is padded to three digits, e.g. 7 gives USB007 and 123
                    // gives USB123. A non-numeric value, or one above 32767, lands in the catch,
                    // which shows the message and returns an empty string.
                    string port_num = value.ToString();
                    return string.Format("USB{0:D3}", Convert.ToInt16(port_num));
            }
            catch (Exception ex)
            {
                INIFileUtil.show_ex_msg("getValuefromReg error:" + ex.Message);
                return "";
            }
        }

        public static string[] getItemsfromReg(string key) {
            string[] tabnames = new string[0];
            try
            {
                //1 ,打开读取
                RegistryKey root = Registry.LocalMachine.OpenSubKey(key);
                // On any failure the array stays the empty one created above, so callers get zero
                // names rather than null.
                tabnames = root.GetSubKeyNames();//获取Subkey值 名字的字符串数组
                root.Close();
            }
            catch (Exception)
            {
                return tabnames;
            }

            return tabnames;
        }
    
        
    
    }


    }
