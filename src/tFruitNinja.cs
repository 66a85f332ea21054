using UnityEngine;

/// <summary>
/// The matched pair: both tiles shoot to the front of the screen, turning and growing, and when they
/// arrive (TileTrigger) both drop off the screen. Busy until both are gone.
/// </summary>
public class tFruitNinja : MonoBehaviour
{
	public Vector3		m_leftDest = new Vector3(-1.2f, 2.0f, -12.0f);
	public Vector3		m_rightDest = new Vector3(1.2f, 2.0f, -12.0f);
	public float		m_destScale = 2.0f;
	public float		m_maxAngle = 20.0f;

	private tTileObj[]	m_tiles = new tTileObj[2];
	private float		m_angle;
	private bool		m_bTriggered;

	private static tFruitNinja s_instance = null;

	public static tFruitNinja Get()
	{
		return s_instance;
	}

	void Awake()
	{
		s_instance = this;
	}

	/// <summary>
	/// The tiles move under this object, which sits at the world origin, so their local positions
	/// are world positions.
	/// </summary>
	public void Play(tTileObj tile1, tTileObj tile2)
	{
		m_tiles[0] = tile1;
		m_tiles[1] = tile2;
		m_bTriggered = false;
		m_angle = Random.Range(-m_maxAngle, m_maxAngle);

		// The tile further left goes to the left.
		bool bSwap = tile1.transform.position.x > tile2.transform.position.x;
		for (int i = 0; i < 2; ++i)
		{
			m_tiles[i].transform.parent = transform;
			bool bLeft = (i == 0) != bSwap;
			m_tiles[i].ShootToFront(bLeft ? m_leftDest : m_rightDest, m_destScale);
		}
		tSound.Get().PlaySFX(tSound.eSfx.TilesPairing, tSound.ePriority.Med);
	}

	/// <summary>
	/// Called by the tiles once they are at the front (every frame from then on); only the first
	/// call sends them off.
	/// </summary>
	public void TileTrigger()
	{
		if (!m_bTriggered)
		{
			m_bTriggered = true;
			m_tiles[0].LeaveScreen();
			m_tiles[1].LeaveScreen();
			tSound.Get().PlaySFX(tSound.eSfx.Correct, tSound.ePriority.Med);
		}
	}

	public bool Busy()
	{
		for (int i = 0; i < 2; ++i)
		{
			if (m_tiles[i] != null && m_tiles[i].Busy())
			{
				return true;
			}
		}
		return false;
	}

	public float GetAngle()
	{
		return m_angle;
	}
}
