/*
 * A ParentMono subclass with no fields, methods or behaviour of its own.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class AppInitializer : ParentMono
{


}
