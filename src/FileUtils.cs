/*
 * Reads and writes text files under Application.persistentDataPath and caches downloaded asset
 * bundles there, joining folder and name with a double slash. WriteFile creates, overwrites or
 * appends to a text file. LoadFile returns a file's text, or an empty string if the file is
 * missing. ReadFile prefers a persistent .txt copy and falls back to a Resources asset of the same
 * name. LoadBundleFromWWW downloads bytes and passes them to CreateBundleFile, which writes only
 * when no file exists yet, and LoadLocalBundle opens a bundle file from a given folder.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;

public class FileUtils : Singleton<FileUtils> {

    private string infoall;
    public GUISkin skin;
    public FileUtils()
    {
       
    }

    /// <summary>
    /// 写入文件 覆盖模式 
    /// </summary>
    /// <param name="name"></param>
    /// <param name="info"></param>
  public void WriteFile(string  name, string info)
    {
        Debug.Log("写文件");
        // The two-argument form always overwrites.
        WriteFile(name, info, true);

    }

    public void WriteFile(string name, string info, bool overwrite)
    {
        StreamWriter sw;
        // The name is relative to the persistent folder, and any subfolders in it must already
        // exist, since only the file is created.
        FileInfo t = new FileInfo(Application.persistentDataPath + "//" + name);
        if (!t.Exists)
        {
            sw = t.CreateText();
        }
        else
        {
            if (overwrite)
            {
                sw = t.CreateText();
            }
            else
            {
                // AppendText writes at the end, so each append call adds one more line.
                sw = t.AppendText();
            }

        }
        // WriteLine adds a line terminator, so LoadFile later returns text ending in a newline.
        sw.WriteLine(info);
        sw.Close();
        sw.Dispose();
        Debug.Log("写入成功");
    }


    #region
    /// <summary>
    /// 写到指定的位置生成文件
    /// </summary>
    /// <param name="path"></param>
    /// <param name="name"></param>
    /// <param name="info"></param>
    public void CreateFile(string path, string name, string info)
    {
        StreamWriter sw;
        // Both branches call CreateText, so an existing file at this path is always replaced.
        FileInfo t = new FileInfo(path + "//" + name);
        if (!t.Exists)
        {
            sw = t.CreateText();
        }
        else
        {
            sw = t.CreateText();
        }
        sw.WriteLine(info);
        sw.Close();
        sw.Dispose();
    }
    #endregion
    /// <summary>
    /// 读取文件
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public string LoadFile(string name)
    {
       
        Debug.Log("读取完成");
        FileInfo t = new FileInfo(Application.persistentDataPath + "//" + name);

        if (!t.Exists)
        {
           // A missing file gives an empty string rather than an error, so callers cannot tell a
           // missing file from an empty one.
           return string.Empty ;
        }
        StreamReader sr = t.OpenText();
        string s = sr.ReadToEnd();
        sr.Close();
        sr.Dispose();
        return s;
    }

    #region 从app中读取文件

    public string ReadFile(string name)
    {
        // The persistent copy uses a .txt suffix, while the Resources fallback uses the bare name,
        // because Resources.Load takes names without extensions.
        FileInfo t = new FileInfo(Application.persistentDataPath + "//" + name+".txt");
        if (!t.Exists)
        {

            // When no persistent copy exists, the name must exist as a TextAsset in Resources.
            TextAsset configData = (TextAsset)Resources.Load(name);
            return configData.ToString();
      
        }
        StreamReader sr = t.OpenText();
        string s = sr.ReadToEnd();
        sr.Close();
        sr.Dispose();
        return s;
    }
    #endregion

    /// <summary>
    /// 加载并保存bundle
    /// </summary>
    /// <param name="path"></param>
    /// <param name="name"></param>
    /// <returns></returns>
    IEnumerator LoadBundleFromWWW(string path,string name)
    {

        // As an iterator, this does nothing until it is enumerated, for example when started as a
        // coroutine; it yields until the download ends.
        WWW bundle = new WWW(path + "//" + name);
        yield return bundle;
        // Only a finished download with no error is saved. On failure nothing is written, and the
        // request is still disposed.
        if (bundle.isDone && string.IsNullOrEmpty(bundle.error))
        {
            byte[] model = bundle.bytes;
            int length = model.Length;
            CreateBundleFile(Application.persistentDataPath , name, model,length);

        }
        bundle.Dispose();
    }

    /// <summary>
    /// 将加载的bundle存到本地不然每次还得去加载
    /// </summary>
    /// <param name="path"></param>
    /// <param name="name"></param>
    /// <param name="info"></param>
    private void CreateBundleFile(string path, string name,byte [] info,int length)
    {
        StreamWriter sw;
        FileInfo t = new FileInfo(path + "//" + name);
        // An existing file is left untouched, so a later download under the same name never
        // replaces the cached copy.
        if (!t.Exists)
        {
            sw = t.CreateText();
        }
        else
        {
            return;
        }
        // Bytes go straight to the underlying stream, bypassing the writer's text encoding, so the
        // file holds the raw bundle data.
        sw.BaseStream.Write(info, 0, length);
        sw.Close();
        sw.Dispose();
        Debug.Log("写入完成");      
    }

    /// <summary>
    /// 读取本地的bundle文件 这种方法只能读取不能写
    /// </summary>
    /// <param name="path"></param>
    /// <param name="name"></param>
    /// <returns></returns>
    public AssetBundle LoadLocalBundle(string path, string name)
    {
        // Loads synchronously from the joined path; AssetBundle.LoadFromFile returns null when the
        // file cannot be loaded.
        return AssetBundle.LoadFromFile(path+"//"+name);
    }
   #region
    /// <summary>
    /// 删除文件
    /// </summary>
    /// <param name="path"></param>
    /// <param name="name"></param>
    private void DeleteFile(string path, string name)
    {
        // File.Delete raises no error for a missing file, though a missing folder does.
        System.IO.File.Delete(path+"//"+name);
    }
    #endregion
}
