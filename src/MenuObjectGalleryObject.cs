/*
 * Declares an ExtendedButton subclass that adds no members.
 */
using UnityEngine;

public class MenuObjectGalleryObject : ExtendedButton {

}
