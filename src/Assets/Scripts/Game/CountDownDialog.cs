/*
 * Declares an empty LocatorBehaviour subclass with no fields or methods.
 */
using UnityEngine;

namespace Game
{
    public class CountDownDialog : LocatorBehaviour 
    {
    }
}
