/*
 * Declares a singleton manager type that adds no members of its own.
 */
using UnityEngine;

public class InventoryManager : Manager<InventoryManager> 
{

}
