using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays particle effects by name. Each name keeps a pool of effects made from the prefab
/// Resources/Particles/name; a hidden one is played again before a new one is made.
/// </summary>
public static class ParticleMgr
{
    static Dictionary<string, List<ParticleElt>> dictPool = new Dictionary<string, List<ParticleElt>>();

    public static void Play(string strName, Vector3 vPos)
    {
        Play(strName, vPos, Vector3.one);
    }

    public static void Play(string strName, Vector3 vPos, Vector3 vScale)
    {
        ParticleElt elt = GetParticle(strName);
        elt.transform.localScale = vScale;
        elt.Play(vPos);
    }

    static ParticleElt GetParticle(string strName)
    {
        if (!dictPool.ContainsKey(strName))
            dictPool.Add(strName, new List<ParticleElt>());
        List<ParticleElt> list = dictPool[strName];
        // Effects go with the scene they were played in; those leave the pool.
        list.RemoveAll(elt => elt == null);
        for (int i = 0; i < list.Count; i++)
        {
            if (!list[i].gameObject.activeSelf)
                return list[i];
        }
        ParticleElt result = Object.Instantiate(Resources.Load<GameObject>("Particles/" + strName)).GetComponent<ParticleElt>();
        list.Add(result);
        return result;
    }
}
