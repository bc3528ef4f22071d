/*
 * Loads voice clips from Resources at Sound, then region, then sex folder, then name. It retries
 * with the default region when the requested region has no clip, and logs an error and returns
 * null when neither has one.
 */
using System;
using UnityEngine;

public class DialectManager
{
	private const string root = "Sound";
	/// <summary>
	/// Indexed by the numeric value of the sex, so a value outside 0 to 2 throws.
	/// </summary>
	private readonly string[] sexCfg = { "Woman", "Man", "Woman" };

	private readonly string[] cardCfg =  { "Small", "Big" };



	private string getAudioPath(GameBase.TSex sex, string regionId, string audioName)
	{
		var path = string.Format("{0}/{1}/{2}/{3}", root, regionId, sexCfg[(int)sex], audioName);
		return path;
	}

	public AudioClip getAudio(GameBase.TSex sex, String region, String audioName)
	{
		var path =  getAudioPath(sex, region, audioName);
		var clip = Resources.Load<AudioClip>(path);
		
		if (clip == null)
		{
			clip = Resources.Load<AudioClip>(getAudioPath(sex, DefaultRegionId, audioName));
		}

		if (clip == null)
		{
			Debug.LogError("get audio fail! " + sex + "," + region + "," + audioName);
		}

		return clip;

	}

	private const string DefaultRegionId = "0000";

	public AudioClip getCardAudio(GameBase.TSex sex, String region, int cardNo)
	{
		cardNo -= 1;
		// Card numbers 1 to 10 use the first folder and 11 to 20 the second, and the file is named
		// by the last digit, from 1 to 10. For example, card 13 loads file 3 from the second
		// folder. Numbers above 20 index past the array and throw.
		var path = getAudioPath(sex, region, cardCfg[cardNo / 10]);
		var clip = Resources.Load<AudioClip>(string.Format("{0}/{1}", path, (cardNo % 10) + 1));

		if (clip == null)
		{
			path = getAudioPath(sex, DefaultRegionId, cardCfg[cardNo / 10]);
			clip = Resources.Load<AudioClip>(string.Format("{0}/{1}", path, (cardNo % 10) + 1));
		}

		if (clip == null)
		{
			Debug.LogError("get card audio fail! " + sex + "," + region + "," + cardNo);
		}

		return clip;
	}
}
