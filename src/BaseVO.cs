using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// A data row. Each row class has one data file, Resources/Data/&lt;class&gt;.json, an object of rows
/// keyed by uid, read once on the first lookup.
/// </summary>
public class BaseVO
{
	private static readonly Dictionary<System.Type, Dictionary<string, BaseVO>> tables = new Dictionary<System.Type, Dictionary<string, BaseVO>>();

	public string Id { get; set; }

	/// <summary>
	/// Null for an unknown uid.
	/// </summary>
	public static T GetVO<T>(string uid) where T : BaseVO
	{
		Dictionary<string, BaseVO> table;
		if (!tables.TryGetValue(typeof(T), out table))
		{
			table = new Dictionary<string, BaseVO>();
			TextAsset data = Resources.Load<TextAsset>("Data/" + typeof(T).Name);
			if (data != null)
			{
				foreach (KeyValuePair<string, T> row in JsonConvert.DeserializeObject<Dictionary<string, T>>(data.text))
				{
					row.Value.Id = row.Key;
					table.Add(row.Key, row.Value);
				}
			}
			tables.Add(typeof(T), table);
		}

		BaseVO vo;
		if (uid == null || !table.TryGetValue(uid, out vo))
		{
			return null;
		}
		return (T)vo;
	}
}
