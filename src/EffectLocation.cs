/*
 * Spawns one copy of the particle prefab for each numbered child tile, parented to this object at
 * that tile's particle offset.
 */
using UnityEngine;

public class EffectLocation : MonoBehaviour
{

	public GameObject particleObj;

	void Start()
	{

	}

	void Update()
	{

	}

	void ShowParticle(Vector3 particleOffset)
	{
		GameObject particle = Instantiate(particleObj, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
		particle.transform.parent = gameObject.transform;

		// This is set after parenting so that the offset is local to this object; z ends up one
		// unit less than the offset's z.
		particle.transform.localPosition = new Vector3(particleOffset.x, particleOffset.y, particleOffset.z - 1);
	}

	public void Show()
	{
		// Children Number1 to Number9 must all exist, because the result of Find is used directly;
		// only a missing NumberTile component is skipped.
		for (int index = 0; index < 9; index++ )
		{
			NumberTile tile = transform.Find("Number" + (index + 1)).gameObject.GetComponent<NumberTile>();

			if (tile != null)
			{
				Vector3 particleOffset = tile.particleOffset;
				ShowParticle(particleOffset);
			}
		}
	}
}
