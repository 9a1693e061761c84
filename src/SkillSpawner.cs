using System.Collections.Generic;
using UnityEngine;

public class SkillSpawner : MonoBehaviour
{
	public List<SkillProjectile> projectiles;

	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{

	}

	public void Spawn()
	{
	}
}
