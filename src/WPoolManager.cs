using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Recycles GameObjects by parking inactive instances under per-name child containers of this
/// object. Pool deactivates and stores an instance, and Unpool either takes a stored instance or
/// instantiates a new one. PlaceUnpooled then positions the instance and activates it, and the
/// Unpool overloads that take a Transform chain these two steps. Flush destroys every container and
/// everything pooled in it.
/// </summary>
public class WPoolManager : MonoBehaviour
{

public void Pool(GameObject what)
{
// Stripping "(Clone)" lets "Bullet(Clone)" and "Bullet" share the same container, "POOL.Bullet".
string poolPath = "POOL." + what.name.Replace("(Clone)",string.Empty);

Transform pool = transform.Find(poolPath);

if(pool == null)
{
  pool = new GameObject(poolPath).transform;
  pool.parent = transform;
}

what.transform.SetParent(pool);

// Deactivating the instance keeps it idle until PlaceUnpooled activates it again.
what.gameObject.SetActive(false);
}

public GameObject Unpool(GameObject what)
{
string poolPath = "POOL." + what.name.Replace("(Clone)",string.Empty);

Transform pool = transform.Find(poolPath);

Transform instance = null;

// create new if pool doesn't exist
if(pool == null || (pool != null && pool.childCount <= 0))
 instance = Instantiate(what).transform;
else
{
 // The first child is reused; the bare Unpool leaves it inactive, so callers should place it with
 // PlaceUnpooled.
 instance = pool.GetChild(0); // pop top instance
 instance.SetParent(null);    // disconnect
}

return instance.gameObject;
}

public void PlaceUnpooled(Transform what, Transform tf, bool activate = true)
{
// Copies the local pose, so the object ends up exactly where tf is under the same parent.
what.parent = tf.parent;
what.localPosition = tf.localPosition;
what.localRotation = tf.localRotation;

if(activate)
   what.gameObject.SetActive(true);
}

public GameObject Unpool(GameObject what, Transform tf)
{
        Transform unpooled= Unpool(what).transform;
        PlaceUnpooled(unpooled,tf);
        return unpooled.gameObject;
}

public WProjectile Unpool(WProjectile what, Transform tf)
{
        WProjectile projectile = Unpool(what.gameObject).GetComponent<WProjectile>();
        PlaceUnpooled(projectile.transform, tf);
        return projectile;
}

public WEffect Unpool(WEffect what, Transform tf)
{
        WEffect effect = Unpool(what.gameObject).GetComponent<WEffect>();
        PlaceUnpooled(effect.transform, tf);
        return effect;
}

public void Flush()
{
// destroy all children
List<Transform> children = new List<Transform>();
// Children are copied to a list first, so the destroy loop does not walk the live hierarchy.
foreach(Transform child in transform)
   children.Add(child);

foreach(Transform child in children)
   Destroy(child.gameObject);
}

}
