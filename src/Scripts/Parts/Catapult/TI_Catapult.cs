/*
 * Empty subclass of TI_TestBase that adds no members of its own.
 */
using UnityEngine;

public class TI_Catapult : TI_TestBase
{

}
