/*
 * Declares an empty class with no members or behaviour of its own.
 */
using UnityEngine;

public class ColliderEditorExtent
{
}
