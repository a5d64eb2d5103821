/*
 * Settings page. It sets its localized labels each time it is enabled and opens the language and
 * password pages. It can clear cached data after a confirmation. It also checks the server version
 * and offers to open a download URL when a newer version is available. m_UpdateUrl is written in
 * the version callback and read by DoUpdateVersion, so the dialog's confirm must come after that
 * callback.
 */
using UnityEngine;
using System;
using System.IO;
using UnityEngine.UI;
using DG.Tweening;
using Tacticsoft;
using LitJson;

public class SettingsPage : BasePage
{
	private string m_UpdateUrl;

	public override void Start()
	{
	}

	public override void Update()
	{

	}

    /// <summary>
    /// Labels are refreshed on every enable, so a language change made on a pushed page shows when
    /// the user returns here.
    /// </summary>
    public override void OnEnable()
    {
        transform.Find("NavigationBar/Title").GetComponent<Text>().text = MultiLang.text("settings/settings");
        transform.Find("Panel/LanguageButton/Text").GetComponent<Text>().text = MultiLang.text("settings/language");
        transform.Find("Panel/PasswordButton/Text").GetComponent<Text>().text = MultiLang.text("settings/password");
        transform.Find("Panel/ClearButton/Text").GetComponent<Text>().text = MultiLang.text("settings/clear-cache");
        transform.Find("Panel/VersionButton/Text").GetComponent<Text>().text = MultiLang.text("settings/check-version");
    }

	public void ShowLanguage()
	{
		MixUIManager.GetOne().PushPage(MixPageTag.LanguagePage);
	}

	public void ShowPassword()
	{
		MixUIManager.GetOne().PushPage(MixPageTag.PasswordPage);
	}

	public void ClearClick()
	{
		ConfirmDialog.Show(MultiLang.text("settings/clear-cache"), MultiLang.text("xxx/clear-cache-ask"), DoClearCache);
	}

	/// <summary>
	/// Runs only after the confirm dialog is accepted. It empties Unity's asset cache and deletes
	/// each listed folder under persistentDataPath with its contents, skipping any folder that does
	/// not exist. It then tells CoreConfig to drop loaded models.
	/// </summary>
	private void DoClearCache()
	{
		Caching.ClearCache();

		string dataPath = Application.persistentDataPath;
		if (Directory.Exists(dataPath + "/gxg/caches/"))
		{
			Directory.Delete(dataPath + "/gxg/caches/", true);
		}
		if (Directory.Exists(dataPath + "/gxg/singar/"))
		{
			Directory.Delete(dataPath + "/gxg/singar/", true);
		}
		if (Directory.Exists(dataPath + "/torvatix/singar/"))
		{
			Directory.Delete(dataPath + "/torvatix/singar/", true);
		}
		if (Directory.Exists(dataPath + "/torvatix/img/"))
		{
			Directory.Delete(dataPath + "/torvatix/img/", true);
		}
		if (Directory.Exists(dataPath + "/torvatix/rec/"))
		{
			Directory.Delete(dataPath + "/torvatix/rec/", true);
		}

		CoreConfig.GetOne().ClearLoadedModels();
	}

	public void VersionClick()
	{
		// The result arrives in a callback, not on return.
		CoreConfig.GetOne().RequestVersionForce((info) =>
		{
			string current = CoreConfig.GetOne().V.Version;
			if (info.status == (int)MixGoError.OK)
			{
				// iPhone and Android get their store URLs, and every other platform falls back to
				// HomeUrl.
				if (Application.platform == RuntimePlatform.IPhonePlayer)
				{
					m_UpdateUrl = info.ios_url;
				}
				else if (Application.platform == RuntimePlatform.Android)
				{
					m_UpdateUrl = info.android_url;
				}
				else
				{
					m_UpdateUrl = CoreConfig.HomeUrl;
				}

				// Versions are compared as integers, so "24" is newer than "23". A non-numeric
				// string makes int.Parse throw.
				if (int.Parse(info.version) > int.Parse(current))
				{
					ConfirmDialog.Show(MultiLang.text("xxx/update"), MultiLang.text("xxx/update-desc"), DoUpdateVersion);
				}
				else
				{
					MessageDialog.Show(MultiLang.text("xxx/version"), MultiLang.text("xxx/version-desc") + ReadableVersion(current), null);
				}
			}
			else
			{
				// A non-OK status skips the comparison and shows only the current version.
				MessageDialog.Show(MultiLang.text("xxx/version"), ReadableVersion(current), null);
			}
		});
	}

	private void DoUpdateVersion()
	{
		Application.OpenURL(m_UpdateUrl);
	}

	/// <summary>
	/// Treats the last digit as the minor number: "23" becomes "v2.3" and "105" becomes "v10.5".
	/// </summary>
	private string ReadableVersion(string version)
	{
		int v = int.Parse(version);

		return "v" + (v / 10) + "." + (v % 10);
	}
}
