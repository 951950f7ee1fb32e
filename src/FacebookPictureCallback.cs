/*
 * Told when a profile picture has loaded: the material that shows it, or null and false when
 * the load failed.
 */
using UnityEngine;

public delegate void FacebookPictureCallback(Material aMaterial, bool aSuccess);
