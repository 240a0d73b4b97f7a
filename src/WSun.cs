/*
 * Spins this object every frame about its own position around its negative local right axis, at
 * one degree per second of frame time.
 */
using UnityEngine;

public class WSun : MonoBehaviour
{
  void Update()
  {
  transform.RotateAround(transform.position,-transform.right, Time.deltaTime);
  }
}
