using UnityEngine;

namespace Rewired.Integration.UnityUI {
    /// <summary>
    /// Pointer source kind; explicit int values keep serialized values stable.
    /// </summary>
    public enum PointerEventType : int {
        Mouse = 0, // Mouse pointer events
        Touch = 1 // Touch pointer events
    }

}
