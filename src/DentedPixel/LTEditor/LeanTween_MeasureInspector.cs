using UnityEngine;

namespace DentedPixel.LTEditor {
}
