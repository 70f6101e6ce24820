using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// A property list in Apple's XML format: dict (a nested GameEnginePropertyList), array (an
/// ArrayList), string, integer, real, true/false and date. Values are read by paths such as
/// "Newsfeed/Pacing", one key per nested dict.
/// </summary>
public class GameEnginePropertyList : Dictionary<string, object>
{
	private const string DATE_FORMAT = "yyyy-MM-ddTHH:mm:ssZ";

	/// <summary>
	/// Replaces the contents with the plist in the string.
	/// </summary>
	public void LoadFromString(string xml)
	{
		Clear();
		XmlReaderSettings settings = new XmlReaderSettings();
		settings.DtdProcessing = DtdProcessing.Ignore;
		settings.XmlResolver = null;
		using (XmlReader reader = XmlReader.Create(new StringReader(xml), settings))
		{
			XElement root = XDocument.Load(reader).Root;
			XElement dict = (root.Name == "plist") ? root.Element("dict") : root;
			if (dict != null)
			{
				ReadDict(dict, this);
			}
		}
	}

	/// <summary>
	/// Replaces the contents with the plist in the file; with a secret the file is encrypted. No
	/// file, or one that does not decrypt or parse, gives an empty list.
	/// </summary>
	public void LoadFromFile(string path, string secret)
	{
		Clear();
		if (!File.Exists(path))
		{
			return;
		}
		try
		{
			byte[] data = File.ReadAllBytes(path);
			if (!string.IsNullOrEmpty(secret))
			{
				data = Decrypt(data, secret);
			}
			LoadFromString(Encoding.UTF8.GetString(data));
		}
		catch (Exception ex)
		{
			Debug.Log("GameEnginePropertyList: Failed to read " + path + ", " + ex.Message);
			Clear();
		}
	}

	/// <summary>
	/// Writes the plist to the file atomically, encrypted when a secret is given.
	/// </summary>
	/// <returns>Whether it was saved.</returns>
	public bool SaveToFile(string path, string secret)
	{
		byte[] data = Encoding.UTF8.GetBytes(SaveToString());
		if (!string.IsNullOrEmpty(secret))
		{
			data = Encrypt(data, secret);
		}
		return GameEngineStorage.WriteToFileAtomically(path, data);
	}

	private string SaveToString()
	{
		XElement plist = new XElement("plist", new XAttribute("version", "1.0"), WriteValue(this));
		XDocument document = new XDocument(new XDocumentType("plist", "-//Apple//DTD PLIST 1.0//EN", "http://www.apple.com/DTDs/PropertyList-1.0.dtd", null), plist);
		return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" + document.ToString() + "\n";
	}

	private static void ReadDict(XElement dict, GameEnginePropertyList list)
	{
		string key = null;
		foreach (XElement element in dict.Elements())
		{
			if (element.Name == "key")
			{
				key = element.Value;
			}
			else if (key != null)
			{
				list[key] = ReadValue(element);
				key = null;
			}
		}
	}

	private static object ReadValue(XElement element)
	{
		switch (element.Name.LocalName)
		{
		case "dict":
			GameEnginePropertyList dict = new GameEnginePropertyList();
			ReadDict(element, dict);
			return dict;

		case "array":
			ArrayList array = new ArrayList();
			foreach (XElement item in element.Elements())
			{
				array.Add(ReadValue(item));
			}
			return array;

		case "integer":
			long number = long.Parse(element.Value.Trim(), CultureInfo.InvariantCulture);
			return (number >= int.MinValue && number <= int.MaxValue) ? (object)(int)number : number;

		case "real":
			return double.Parse(element.Value.Trim(), CultureInfo.InvariantCulture);

		case "true":
			return true;

		case "false":
			return false;

		case "date":
			return DateTime.ParseExact(element.Value.Trim(), DATE_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal).ToLocalTime();

		default:
			return element.Value;
		}
	}

	private static XElement WriteValue(object value)
	{
		if (value is IDictionary)
		{
			XElement dict = new XElement("dict");
			foreach (DictionaryEntry entry in (IDictionary)value)
			{
				dict.Add(new XElement("key", entry.Key), WriteValue(entry.Value));
			}
			return dict;
		}
		if (value is IList)
		{
			XElement array = new XElement("array");
			foreach (object item in (IList)value)
			{
				array.Add(WriteValue(item));
			}
			return array;
		}
		if (value is bool)
		{
			return new XElement((bool)value ? "true" : "false");
		}
		if (value is DateTime)
		{
			return new XElement("date", ((DateTime)value).ToUniversalTime().ToString(DATE_FORMAT, CultureInfo.InvariantCulture));
		}
		if (value is int || value is long || value is short || value is byte || value is uint)
		{
			return new XElement("integer", Convert.ToString(value, CultureInfo.InvariantCulture));
		}
		if (value is float || value is double || value is decimal)
		{
			return new XElement("real", Convert.ToString(value, CultureInfo.InvariantCulture));
		}
		return new XElement("string", Convert.ToString(value, CultureInfo.InvariantCulture));
	}

	// The file is a random salt and IV followed by the AES-CBC cipher text; the key is derived from
	// the secret and the salt.
	private static byte[] DeriveKey(string secret, byte[] salt)
	{
		return Rfc2898DeriveBytes.Pbkdf2(secret, salt, 10000, HashAlgorithmName.SHA256, 32);
	}

	private static byte[] Encrypt(byte[] data, string secret)
	{
		byte[] salt = RandomNumberGenerator.GetBytes(16);
		using (Aes aes = Aes.Create())
		{
			aes.Key = DeriveKey(secret, salt);
			aes.GenerateIV();
			byte[] cipher = aes.EncryptCbc(data, aes.IV);
			byte[] result = new byte[salt.Length + aes.IV.Length + cipher.Length];
			salt.CopyTo(result, 0);
			aes.IV.CopyTo(result, salt.Length);
			cipher.CopyTo(result, salt.Length + aes.IV.Length);
			return result;
		}
	}

	private static byte[] Decrypt(byte[] data, string secret)
	{
		byte[] salt = new byte[16];
		byte[] iv = new byte[16];
		Array.Copy(data, 0, salt, 0, 16);
		Array.Copy(data, 16, iv, 0, 16);
		using (Aes aes = Aes.Create())
		{
			aes.Key = DeriveKey(secret, salt);
			return aes.DecryptCbc(new ReadOnlySpan<byte>(data, 32, data.Length - 32), iv);
		}
	}

	/// <summary>
	/// The value at the path ("a/b" is key b of the dict at key a), or defaultValue when there is
	/// none.
	/// </summary>
	public object GetValueForPath(string path, object defaultValue = null)
	{
		object value = this;
		foreach (string key in path.Split('/'))
		{
			GameEnginePropertyList list = value as GameEnginePropertyList;
			if (list == null || !list.TryGetValue(key, out value))
			{
				return defaultValue;
			}
		}
		return value;
	}

	/// <summary>
	/// Sets the value at the path, creating the dicts on the way.
	/// </summary>
	private void SetValueForPath(string path, object value)
	{
		string[] keys = path.Split('/');
		GameEnginePropertyList list = this;
		for (int i = 0; i < keys.Length - 1; i++)
		{
			object next;
			if (!list.TryGetValue(keys[i], out next) || !(next is GameEnginePropertyList))
			{
				next = new GameEnginePropertyList();
				list[keys[i]] = next;
			}
			list = (GameEnginePropertyList)next;
		}
		list[keys[keys.Length - 1]] = value;
	}

	public int getInt(string path, int defaultValue)
	{
		return Convert.ToInt32(GetValueForPath(path, defaultValue), CultureInfo.InvariantCulture);
	}

	public float getFloat(string path, float defaultValue)
	{
		return Convert.ToSingle(GetValueForPath(path, defaultValue), CultureInfo.InvariantCulture);
	}

	public bool getBool(string path, bool defaultValue)
	{
		return Convert.ToBoolean(GetValueForPath(path, defaultValue), CultureInfo.InvariantCulture);
	}

	public string getString(string path, string defaultValue)
	{
		object value = GetValueForPath(path, defaultValue);
		return (value == null) ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
	}

	public DateTime getDate(string path, DateTime defaultValue)
	{
		return Convert.ToDateTime(GetValueForPath(path, defaultValue), CultureInfo.InvariantCulture);
	}

	public int setInt(string path, int value)
	{
		SetValueForPath(path, value);
		return value;
	}

	/// <summary>
	/// Adds to the integer at the path (0 when there is none).
	/// </summary>
	/// <returns>The new value.</returns>
	public int addInt(string path, int value)
	{
		return setInt(path, getInt(path, 0) + value);
	}

	public void setString(string path, string value)
	{
		SetValueForPath(path, value);
	}

	public void setBool(string path, bool value)
	{
		SetValueForPath(path, value);
	}

	public void setDate(string path, DateTime value)
	{
		SetValueForPath(path, value);
	}
}
