using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Example language pack.
/// </summary>
[Serializable]
public class ExampleLanguagePack
{
	/// <summary>
	/// The language code.
	/// </summary>
	public string languageCode;

	/// <summary>
	/// The example categories.
	/// </summary>
	public List<ExampleProductCategory> categories = new List<ExampleProductCategory>();

	/// <summary>
	/// Builds categories from Resources folders laid out as root/language/category/level. The logo
	/// arrays are indexed alongside categoryNames, so each must be at least as long as it. A
	/// category with no folder or no text assets is dropped.
	/// </summary>
	public ExampleLanguagePack(string languageCode, string rootDirectory, string[] categoryNames, Texture2D[] categoryColorLogos, Texture2D[] categoryWhiteLogos)
	{
		this.languageCode = languageCode;
		string appPath = Application.dataPath + "/R+Task/Resources";
		for (int i = 0; i < categoryNames.Length; i++) 
		{
			bool find = false;
			string resourceDir = string.Format("{0}/{1}/{2}", rootDirectory, languageCode, categoryNames[i]);
			// The folder check uses the path on disk under Application.dataPath. A missing folder
			// skips the category instead of throwing.
			if (!System.IO.Directory.Exists(appPath + "/" + resourceDir)) continue;
			string[] exampleTypeDirs = System.IO.Directory.GetDirectories(appPath + "/" + resourceDir);
			ExampleProductCategory category = new ExampleProductCategory(categoryNames[i], categoryColorLogos[i], categoryWhiteLogos[i]);
			for (int j = 0, cnt = exampleTypeDirs.Length; j < cnt; j++) 
			{
				string subDir = exampleTypeDirs[j];
				bool findFile = false;
				ExampleProductLevel level = new ExampleProductLevel(System.IO.Path.GetFileName(subDir));
				// Resources.LoadAll takes a path relative to a Resources folder, so the appPath
				// prefix is left off here.
				var assets = Resources.LoadAll(resourceDir + "/" + level.levelName, typeof(TextAsset));
				Debug.Log(subDir +"  =>  " + assets.Length);
				for (int k = 0, kcnt = assets.Length; k < kcnt; k++)
				{
					ExampleSourceAsset item = new ExampleSourceAsset(assets[k] as TextAsset);
					level.examples.Add(item);
					findFile = true;
					find = true;
				}

				// A level folder with no text assets is not added. String.CompareTo is
				// culture-sensitive, so the order follows the current culture.
				if (findFile) 
				{
					level.examples.Sort(delegate(ExampleSourceAsset p1, ExampleSourceAsset p2) {
						return p1.name.CompareTo(p2.name);
					});
					category.levels.Add(level);	
				} 
			}
			// A category is kept only when at least one of its levels produced an asset.
			if (find) 
			{
				categories.Add(category);
			}
		}
	}
}

/// <summary>
/// Example product category.
/// </summary>
[Serializable]
public class ExampleProductCategory
{
	/// <summary>
	/// The name of the product.
	/// </summary>
	public string productName;
	public Texture2D image;
	public Texture2D image2;

	/// <summary>
	/// example levels
	/// </summary>
	public List<ExampleProductLevel> levels = new List<ExampleProductLevel>();

	public ExampleProductCategory(string name, Texture2D image, Texture2D image2)
	{
		productName = name;
		this.image = image;
		this.image2 = image2;
	}
}

[Serializable]
public class ExampleProductLevel
{
	/// <summary>
	/// category name for file 
	/// </summary>
	public string levelName;

	/// <summary>
	/// The examples.
	/// </summary>
	public List<ExampleSourceAsset> examples = new List<ExampleSourceAsset>();
	public ExampleProductLevel(string name)
	{
		levelName = name;
	}
}

/// <summary>
/// Example task source asset.
/// </summary>
[Serializable]
public class ExampleSourceAsset
{
	/// <summary>
	/// The name of the example task.
	/// </summary>
	public string name;

	/// <summary>
	/// The task source asset.
	/// </summary>
	public TextAsset asset;

	/// <summary>
	/// The comment of task.
	/// </summary>
	[HideInInspector]
	public string comment;

	public ExampleSourceAsset(TextAsset taskAsset)
	{
		this.name = taskAsset.name;
		this.asset = taskAsset;
		// The comment is built once, when the asset is wrapped, and is not refreshed later.
		this.comment = TaskExampleDatabase.Instance.MakeComment(taskAsset, 10);
	}
}
