/*
 * Animation parameter record for pass actions, holding an audio name and a time value. parseData
 * fills one field per call, chosen by the category key; unknown categories are ignored. assign and
 * deepCopy copy these fields only between instances of this type.
 */
using UnityEngine;
using GameBase;
using GameBase.Avatar;

public class TPassAnimationParams : TAvatarAnimationParamsBase
{
    private const string PassTimePrefix = "pass_time";
    private const string PassAudioPrefix = "pass_audio";

    public string passAudio = string.Empty;
    public float tapTableSec = 0f;

    public override void clear()
    {
        base.clear();
        passAudio = string.Empty;
        tapTableSec = 0f;
    }

    public override void assign(TAvatarAnimationParamsBase src)
    {
        if (object.ReferenceEquals(src, this))
        {
            return;
        }

        clear();
        if (src != null)
        {
            name = src.name;
            if (src is TPassAnimationParams)
            {
                TPassAnimationParams tmp = (TPassAnimationParams)src;
                passAudio = tmp.passAudio;
                tapTableSec = tmp.tapTableSec;
            }
        }
    }

    public override TAvatarAnimationParamsBase deepCopy()
    {
        TPassAnimationParams tmp = new TPassAnimationParams();
        tmp.assign(this);
        return tmp;
    }

    public void parseData(string category, string strData)
    {
        switch (category)
        {
            case PassAudioPrefix:
                passAudio = strData;
                break;

            case PassTimePrefix:
                // Uses the invariant culture, so "0.5" parses the same in any locale. On failure
                // TryParse sets tapTableSec to 0.
                float.TryParse(strData, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out tapTableSec);
                break;
        }
    }
}
