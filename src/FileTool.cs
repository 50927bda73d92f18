using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;
using LitJson;
public static class FileTool {
	static string key = "CHANGEME";
	/// <summary>
	/// 创建文件
	/// </summary>
	public static void CreateFile(string path, string info)
	{
		try
		{
			CreateDirectory(path);
			File.WriteAllText(path, info);
		}
		catch
		{

		}
	}
	/// <summary>
	/// 创建二进制文件
	/// </summary>
	public static void CreateFile(string path, byte[] info)
	{
		try
		{
			CreateDirectory(path);
			File.WriteAllBytes(path, info);
		}
		catch
		{

		}
	}
	/// <summary>
	/// 加密创建
	/// </summary>
	/// <param name="path"></param>
	/// <param name="info"></param>
	public static void EncryptCreateFile(string path, string info)
	{

		CreateDirectory(path);
		info = EncryptString(info);
		CreateFile(path, info);
	}
	/// <summary>
	/// 解密加载
	/// </summary>
	/// <param name="path"></param>
	public static string DecodeLoadFileJson(string path)
	{
		string temp = String.Empty;
		string text = LoadFile(path);
		if (text != String.Empty)
			temp = DecryptString(text);

		return temp;
	}

		/// <summary>
		/// 加载
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		public static string LoadFile(string path)
	{
		string temp = String.Empty;
		try
		{
			if (File.Exists(path))
			{
				temp = File.ReadAllText(path);
			}
		}
		catch
		{
				
		}
		return temp;
	}
	/// <summary>
	/// 删除文件
	/// </summary>
	/// <param name="path"></param>
	public static void DeleteFile(string path)
	{
		try
		{
			if (File.Exists(path))
			{
				File.Delete(path);
			}
		}
		catch
		{

		}

	}
	/// <summary>
	/// 加载文件数据
	/// </summary>
	/// <param name="path"></param>
	/// <returns></returns>
	public static JsonData LoadFileData(string path)
	{
		JsonData temp = null;
		try
		{
			string text = FileTool.LoadFile(path);
			temp = JsonMapper.ToObject(text);
		}catch(Exception e)
		{
			ConnectCAndUnity.GetInstance().DisPlay(e.ToString());
		}
		return temp;
	}
	/// <summary>
	/// 创建文件夹
	/// </summary>
	public static void CreateDirectory(string path)
	{
		try {
			if (!File.Exists (path)) {
				string[] s = path.Split ('/');
				string curr = string.Empty;
				for (int i = 0; i < s.Length - 1; i++) {
					curr += (s [i].Trim () + '/');

					if (!Directory.Exists (curr)) {
						Directory.CreateDirectory (curr);
					}
				}
			}
		} catch {
			
		}

	}
	/// <summary>
	/// 文件是否存在
	/// </summary>
	/// <param name="name">文件名</param>
	/// <returns></returns>
	public static bool IsExistFile(string name)
	{
		bool temp = false;
		try {
			if (File.Exists (name)) {
				temp = true;
			}
		} catch {
			temp = false;
		}
		return temp;
	}
	/// <summary>
	/// md5加密
	/// </summary>
	/// <param name="inputFile">输入的文件名</param>
	/// <returns>加密后的字符串</returns>
	public static string ComputeContentMd5(string inputFile)
	{
		string computedMd5 = String.Empty; ;
		try {
			using (FileStream inStream = File.Open(inputFile, FileMode.Open))
			{
				using (MD5 md5Hasher = MD5.Create())
				{
					byte[] hashData = md5Hasher.ComputeHash(inStream);
					StringBuilder strBuilder = new StringBuilder();
					foreach (byte b in hashData)
					{
						strBuilder.Append(b.ToString("x2"));
					}
					computedMd5 = strBuilder.ToString(); ;
				}
			}
		}catch(System.Exception e)
		{
			throw e;
		}
		return computedMd5;
	}
	/// <summary>
	/// md5加密
	/// </summary>
	/// <param name="inputStream">文件流</param>
	/// <returns>加密后的字符串</returns>
	public static string ComputeContentMd5(Stream inputStream)
	{
		using (MD5 md5Hasher = MD5.Create())
		{
			byte[] hashData = md5Hasher.ComputeHash(inputStream);
			StringBuilder strBuilder = new StringBuilder();
			foreach (byte b in hashData)
			{
				strBuilder.Append(b.ToString("x2"));
			}
			return strBuilder.ToString();
		}
	}
	/// <summary>
	/// 字符MD5加密
	/// </summary>
	/// <param name="content"></param>
	/// <returns></returns>
	public static string ComputeStringMd5(string content)
	{
		using (MD5 md5Hasher = MD5.Create())
		{
			byte[] encodedBytes = System.Text.Encoding.GetEncoding("utf-8").GetBytes(content);
			byte[] hashedDataBytes = md5Hasher.ComputeHash(encodedBytes);
			StringBuilder strBuilder = new StringBuilder();

			foreach (byte i in hashedDataBytes)
			{
				strBuilder.Append(i.ToString("x2"));
			}
			return strBuilder.ToString();
		}
	}
	/// <summary>
	/// 简单DES加密
	/// </summary>
	/// <param name="pToEncrypt"></param>
	/// <returns></returns>
	public static string EncryptString(string pToEncrypt)
	{
		DESCryptoServiceProvider des = new DESCryptoServiceProvider();
		byte[] inputByteArray = Encoding.UTF8.GetBytes(pToEncrypt);
		des.Key = Encoding.UTF8.GetBytes(key);
		des.IV = Encoding.UTF8.GetBytes(key);
		System.IO.MemoryStream ms = new System.IO.MemoryStream();
		CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(), CryptoStreamMode.Write);
		cs.Write(inputByteArray, 0, inputByteArray.Length);
		cs.FlushFinalBlock();
		StringBuilder ret = new StringBuilder();
		foreach (byte b in ms.ToArray())
		{
			ret.AppendFormat("{0:X2}", b);
		}
		return ret.ToString();
	}
	/// <summary>
	/// 简单Des解密
	/// </summary>
	/// <param name="pToDecrypt"></param>
	/// <returns></returns>
	public static string DecryptString(string pToDecrypt)
	{
		DESCryptoServiceProvider des = new DESCryptoServiceProvider();

		byte[] inputByteArray = new byte[pToDecrypt.Length / 2];
		for (int x = 0; x < pToDecrypt.Length / 2; x++)
		{
			int i = (Convert.ToInt32(pToDecrypt.Substring(x * 2, 2), 16));
			inputByteArray[x] = (byte)i;
		}

		des.Key = Encoding.UTF8.GetBytes(key);
		des.IV = Encoding.UTF8.GetBytes(key);
		System.IO.MemoryStream ms = new System.IO.MemoryStream();
		CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(), CryptoStreamMode.Write);
		cs.Write(inputByteArray, 0, inputByteArray.Length);
		cs.FlushFinalBlock();
		return System.Text.Encoding.UTF8.GetString(ms.ToArray());
	}
}
