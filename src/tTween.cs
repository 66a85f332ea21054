/*
 * Moves one float toward a target with a velocity that accelerates and then brakes. Update, called
 * once per frame, speeds up while the stopping distance is shorter than the distance left and
 * applies deceleration after that, snapping to the target when it overshoots.
 */
using UnityEngine;

public class tTween
{
	private float 						m_targetValue;

	private float						m_currentValue;

	private float						m_velocity;

	private float						m_acceleration = 1.0f;

	/// <summary>
	/// Must be negative: StoppingDistance divides by it to get a positive distance, and Update adds
	/// or subtracts it to slow the value down.
	/// </summary>
	private float						m_deceleration = -1.0f;

	private bool						m_bBusy;






	public tTween()
	{

	}



	public bool Busy()
	{
		return m_bBusy;
	}



	public float GetCurrentValue()
	{
		return m_currentValue;
	}
	
	public float GetDistToTarget()
	{
		return Mathf.Abs(m_currentValue - m_targetValue);
	}




	public void Init(float val, float accel, float decel)
	{
		m_currentValue = val;

		m_velocity = 0.0f;

		m_acceleration = accel;

		m_deceleration = decel;

		m_bBusy = false;
	}





	public void SetTarget(float val, bool bInstant)
	{
		m_targetValue = val;

		if(bInstant)
		{
			m_currentValue = val;
			m_velocity = 0.0f;
		}

		// Stays busy until an Update reaches the target.
		m_bBusy = true;
	}
	
	
	
	
	
	
	
	public bool Update()
	{
		bool bTargetAchieved = false;

		float distToTarget = m_targetValue - m_currentValue;
		float stoppingDist = StoppingDistance(m_velocity);

		if(distToTarget > 0.0f)
		{
			// decelerate if we need to approach from this direction
			// only decelerate when velocity is going the right way
			if(stoppingDist < distToTarget || m_velocity <= 0.0f)
			{
				m_velocity += m_acceleration * tGameTime.Get().Delta();
			}
			else
			{
				m_velocity += m_deceleration * tGameTime.Get().Delta();
			}

			m_currentValue += m_velocity * tGameTime.Get().Delta();

			// An overshoot snaps to the target and stops.
			if(m_currentValue > m_targetValue)
			{
				m_currentValue = m_targetValue;
				m_velocity = 0.0f;

				bTargetAchieved = true;
			}
		}
		else if(distToTarget < 0.0f)
		{
			// decelerate if we need to approach from this direction
			// only decelerate when velocity is going the right way
			if(stoppingDist < -distToTarget || m_velocity >= 0.0f)
			{
				m_velocity -= m_acceleration * tGameTime.Get().Delta();
			}
			else
			{
				// Subtracting a negative deceleration pushes a negative velocity back toward zero.
				m_velocity -= m_deceleration * tGameTime.Get().Delta();
			}

			m_currentValue += m_velocity * tGameTime.Get().Delta();

			if(m_currentValue < m_targetValue)
			{
				m_currentValue = m_targetValue;
				m_velocity = 0.0f;

				bTargetAchieved = true;
			}
		}
		else
		{
			m_velocity = 0.0f;

			bTargetAchieved = true;
		}



		m_bBusy = !bTargetAchieved;

		return bTargetAchieved;
	}
	
	
	


	
	private float StoppingDistance(float vel)
	{
		// With velocity 2 and deceleration -4 this gives 4/4 = 1.
		return -(vel * vel) / m_deceleration;
	}
}
