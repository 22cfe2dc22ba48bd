/*
 * Listens for trigger enter and exit from colliders whose GameObject sits on layer 10, and
 * branches on detectorType, which selects inventory or drivable detection. isDrivable and
 * isInventory report that choice, and the Visibility attribute names isDrivable. Unity sends these
 * trigger messages only when one collider is a trigger and a Rigidbody takes part.
 */
using UnityEngine;
using EasyEditor;

public class PlayerSensor : MonoBehaviour {

    public enum DetectorType
    {
        Inventory,
        Drivable
    }

    public DetectorType detectorType;
   
    [Visibility("isDrivable")]
    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == 10)
        {
            switch (detectorType) {

                case DetectorType.Inventory:
                    {
                        break;
                    }
                case DetectorType.Drivable:
                    {
                        break;
                    }
            }
            
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.layer == 10)
        {
            switch (detectorType)
            {

                case DetectorType.Inventory:
                    {
                        break;
                    }
                case DetectorType.Drivable:
                    {
                        break;
                    }
            }
           
        }
    }

    bool isDrivable(){
        return detectorType == DetectorType.Drivable;
    }

    bool isInventory(){
        return detectorType == DetectorType.Inventory;
    }
}
