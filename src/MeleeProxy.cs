/*
 * On Attack, checks that the trigger sensor has detected something, then gets the ZombieAI
 * components it detected and loops over that list.
 */
using System.Collections.Generic;
using UnityEngine;
using SensorToolkit;


public class MeleeProxy : WeaponObject
{
    public TriggerSensor triggerSensor;

    public void Init()
    {
    }

    public void Attack()
    {
        if(triggerSensor.GetDetectedCount() > 0)
        {
            List<ZombieAI> zombies = triggerSensor.GetDetectedComponent<ZombieAI>();
            for (int i = 0; i < zombies.Count; i++)
            {

            }
        }
    }

}
