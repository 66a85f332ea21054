/*
 * Holds a tile's position as a single tIVector3 field.
 */
using UnityEngine;

public class tTileDesc 
{
	public tIVector3	m_iPos;

}
