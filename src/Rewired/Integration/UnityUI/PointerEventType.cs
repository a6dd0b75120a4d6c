/*
 * Two pointer kinds, mouse and touch, with fixed integer values.
 */
namespace Rewired.Integration.UnityUI {
    public enum PointerEventType
    {
        Mouse = 0,
        Touch = 1
    }
}
