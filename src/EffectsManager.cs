/*
 * Spawns pooled visual effects at a position or under a parent transform, chosen by the Effect
 * enum. PlayByEffectId dispatches: effects with a dedicated method first play a matching sound
 * through GameController's soundController, and the rest go straight to Play. Play fetches or
 * builds the pool for the entry, places the instance and, when given a lifetime, starts a
 * coroutine that returns it to the same pool later. Effects spawned with no lifetime stay live
 * until StopEffect returns them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class EffectsManager : MonoBehaviour {

    /// <summary>
    /// Enum values double as lookup keys: value minus one is the index into effectsPrefab, so the
    /// inspector array must list entries in this order starting at levelUp, and none has no entry.
    /// </summary>
    public enum Effect { 
        none = 0,
        levelUp,
        heal,
        fireball,
        lightStrike,
        sleep,
        portal,
        dead,
        stunned,
        swordAttack,
        tamed,

        smoke,
        bubbles,
        haste,
        alert,
        purpleSmoke,
        poison,
        aim,

        magicCircle,
        blueArrow
    }

    /// <summary>
    /// Each entry pairs a prefab with the pool id used both to spawn its instances and to return
    /// them.
    /// </summary>
    [SerializeField]
    Effects[] effectsPrefab;

    [System.Serializable]
    class Effects{
        public GameObject prefab;
        public int poolID;
    }


    /// <summary>
    /// The default lifetime here is 2 seconds, while the helper methods default to 0 when called
    /// directly. Effect.none does nothing; any value without its own case plays silently through
    /// Play.
    /// </summary>
    public void PlayByEffectId(Effect effect, Vector3 pos, 
        float destroyIn = 2f, Transform parent = null){
        switch (effect) { 
            case Effect.heal:
                PlayHeal(pos, destroyIn, parent);
                break;

            case Effect.fireball:
                PlayFireball(pos, destroyIn, parent);
                break;

            case Effect.lightStrike:
                PlayLightStrike(pos, destroyIn, parent);
                break;
            case Effect.sleep:
                PlaySleep(pos, destroyIn, parent);
                break;
            case Effect.portal:
                PlayPortal(pos, destroyIn, parent);
                break;
            case Effect.swordAttack:
                PlaySwordAttack(pos, destroyIn, parent);
                break;
            case Effect.levelUp:
                PlayLevelUp(pos, destroyIn, parent);
                break;
            case Effect.none:break;
            default:
                Play((int)effect, pos, destroyIn, parent);
                break;

               
        }
    }

    /// <summary>
    /// With the default lifetime of 0 no return is scheduled, so the caller keeps the returned
    /// object and must end it with StopEffect(Effect.stunned, obj).
    /// </summary>
    public GameObject PlayStunned(Vector3 pos, float destroyIn = 0, Transform parent = null){
        return Play((int)Effect.stunned, pos, destroyIn, parent);
    }

    public void StopEffect(Effect effect, GameObject obj){
        // Same minus-one mapping as Play, so the pool id matches the one the object came from; for
        // example Effect.stunned (8) reads effectsPrefab[7].
        int i = (int)effect - 1;
        FastPoolManager.GetPool(effectsPrefab[i].poolID, null, false).
             FastDestroy(obj);
    }

    public void PlayDead(Vector3 pos, float destroyIn = 0, Transform parent = null)
    {
        GameController.instance.soundController.PlaySfx(SFX.die);
        Play((int)Effect.dead, pos, destroyIn, parent);
    }

    public void PlaySwordAttack(Vector3 pos, float destroyIn = 0, Transform parent = null){
        Play((int)Effect.swordAttack, pos, destroyIn, parent);
    }

    public GameObject PlayTamed(Vector3 pos, float destroyIn = 0, Transform parent = null)
    {
        GameController.instance.soundController.PlaySfx(SFX.tamed);
        return Play((int)Effect.tamed, pos, destroyIn, parent);
    }

    void PlayPortal(Vector3 pos, float destroyIn = 0, Transform parent = null)
    {
        GameController.instance.soundController.PlaySfx(SFX.teleport);
        Play((int)Effect.portal, pos, destroyIn, parent);
    }

    void PlaySleep(Vector3 pos, float destroyIn = 0, Transform parent = null)
    {
        GameController.instance.soundController.PlaySfx(SFX.sleep);
        Play((int)Effect.sleep, pos, destroyIn, parent);
    }

    void PlayLightStrike(Vector3 pos, float destroyIn = 0, Transform parent = null)
    {
        GameController.instance.soundController.PlaySfx(SFX.lightMagic);
        Play((int)Effect.lightStrike, pos, destroyIn, parent);
    }

    void PlayLevelUp(Vector3 pos, float destroyIn = 0, Transform parent = null)
    {
        GameController.instance.soundController.PlaySfx(SFX.levelUp);
        Play((int)Effect.levelUp, pos, destroyIn, parent);
    }

    void PlayHeal(Vector3 pos, float destroyIn = 0, Transform parent = null)
    {
        GameController.instance.soundController.PlaySfx(SFX.potion);
        Play((int)Effect.heal, pos, destroyIn, parent);
    }

    void PlayFireball(Vector3 pos, float destroyIn = 0, Transform parent = null)
    {
        GameController.instance.soundController.PlaySfx(SFX.fireball);
        Play((int)Effect.fireball, pos, destroyIn, parent);
    }

    /// <summary>
    /// Takes the enum value as an int and converts it to an array index; for example
    /// Effect.fireball (3) becomes effectsPrefab[2].
    /// </summary>
    GameObject Play(int effect, Vector3 pos,
        float destroyIn, Transform parent)
    {
        effect -= 1;
        var effectIns = FastPoolManager.GetPool(effectsPrefab[effect].poolID,
            effectsPrefab[effect].prefab, true).FastInstantiate(null);

        // With a parent, pos is ignored: the effect sits at the parent's origin and moves with it.
        if (parent != null)
        {
            effectIns.transform.SetParent(parent);
            effectIns.transform.localPosition = Vector3.zero;
        }
        else { 
            effectIns.transform.position = pos;
        }

        // A lifetime of zero or less schedules no return, which is how PlayStunned and PlayTamed
        // hand back long-lived instances.
        if (destroyIn > 0) {
            StartCoroutine(DestroyIn( effectIns, 
                effectsPrefab[effect].poolID, destroyIn));
        }

        return effectIns;
    }

    /// <summary>
    /// The wait uses scaled time, and the coroutine belongs to this component, so it stops without
    /// returning the object if this component's GameObject is disabled or destroyed first.
    /// </summary>
    IEnumerator DestroyIn(GameObject obj, int poolId, float time) {

        yield return new WaitForSeconds(time);
        FastPoolManager.GetPool(poolId, null, false).FastDestroy(obj);
    }
}
