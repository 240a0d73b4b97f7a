/*
 * Enumerates four model source kinds, numbered implicitly from zero in declaration order.
 */
using UnityEngine;

namespace Polybrush
{
	public enum z_ModelSource
	{
		Imported,
		Asset,
		Scene,
		AdditionalVertexStreams
	}
}
