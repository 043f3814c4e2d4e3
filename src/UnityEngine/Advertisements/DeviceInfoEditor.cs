/*
 * Overrides name() so the editor reports its platform as "editor".
 */
using UnityEngine;

namespace UnityEngine.Advertisements {
    internal class DeviceInfoEditor: DeviceInfoPlatform {
        public override string name() {
		    return "editor";
        }
    }

}
