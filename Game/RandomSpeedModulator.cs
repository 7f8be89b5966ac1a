/*
 * Produces a value that wanders around Speed, eased between successive random targets. Initialize
 * must run before Tick or CurrentSpeed, since it picks the first two targets and the first change
 * time. Each Tick adds the elapsed time. Once the change time passes, Tick moves the second target
 * into the first slot, draws a new second target and a new change time, and restarts the clock.
 */
using System;
using UnityEngine;

[Serializable]
public class RandomSpeedModulator
{
	public float Speed = 0.0f;
	public float Variation = 0.0f;
	
	public float MaxVariation = Mathf.Infinity;
	
	public float MinChangeTime = 0.5f;
	public float MaxChangeTime = 1.0f;
	
	float SpeedOne;
	float SpeedTwo;	
	float ChangeDelta;
	float TimeToNextChange;
	float TimePassed;
	
	public void Initialize()
	{
		if(MaxVariation > Variation)
		{
			MaxVariation = Variation;
		}
		
		//initialize speeds
		SpeedOne = GetRandomSpeed();
		SpeedTwo = GetRandomSpeed();
		
		ChangeDelta = MaxChangeTime - MinChangeTime;
		TimeToNextChange = (MinChangeTime + ChangeDelta) * UnityEngine.Random.value;

		TimePassed = 0.0f;
	}
	
	float GetRandomSpeed()
	{
		// For example, Speed 10 and Variation 2 give 8 + 4 × random, a value between 8 and 12.
		float RandomSpeed = Speed - Variation + Variation * UnityEngine.Random.value * 2.0f;
		
		//if speed not within max variation, clamp it
		float Difference = RandomSpeed - SpeedTwo;
		if(Mathf.Abs(Difference) > MaxVariation)
		{
			RandomSpeed = Speed + MaxVariation * Mathf.Sign(Difference);
		}
		
		return RandomSpeed;
	}
	
	float GetRandomChangeTime()
	{
		return MinChangeTime + ChangeDelta * UnityEngine.Random.value;
	}
	
	public void Tick(float timeSinceLastUpdate)
	{
		TimePassed += timeSinceLastUpdate;
		
		if(TimePassed > TimeToNextChange)
		{
			TimeToNextChange = GetRandomChangeTime();
			TimePassed = 0.0f;
			SpeedOne = SpeedTwo;
			SpeedTwo = GetRandomSpeed();
		}
	}
	
	public float GetCurrentSpeed()
	{
		return Mathf.SmoothStep(SpeedOne, SpeedTwo, TimePassed / TimeToNextChange);
	}
	
	public float CurrentSpeed
	{
		get
		{
			return GetCurrentSpeed();
		}
	}
}
