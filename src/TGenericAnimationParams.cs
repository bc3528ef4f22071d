/*
 * Animation parameter record carrying one Vector3, used for seat position and rotation offsets.
 * assign copies the name from any source but copies the vector only from another
 * TGenericAnimationParams, leaving it zero otherwise. deepCopy builds a new instance through
 * assign.
 */
using UnityEngine;
using GameBase;
using GameBase.Avatar;

public class TGenericAnimationParams : TAvatarAnimationParamsBase
{
    public Vector3 vcData = Vector3.zero;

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
            if (src is TGenericAnimationParams)
            {
                TGenericAnimationParams tmp = (src as TGenericAnimationParams);
                vcData = tmp.vcData;
            }
        }
    }

    public override void clear()
    {
        base.clear();
        vcData = Vector3.zero;
    }

    public override TAvatarAnimationParamsBase deepCopy()
    {
        TGenericAnimationParams tmp = new TGenericAnimationParams();
        tmp.assign(this);
        return tmp;
    }

    public void parseData(string strData)
    {
        vcData = GameImport.strDataToVector3(strData, ValueSeparators);
    }
}
