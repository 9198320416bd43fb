/*
 * Declares an empty singleton component; all behaviour comes from MonoBehaviourSingleton.
 */
using UnityEngine;

namespace Gameplay
{
    public class GlobalGameControllerBehaviour : MonoBehaviourSingleton<GlobalGameControllerBehaviour>
    {
    }
}
