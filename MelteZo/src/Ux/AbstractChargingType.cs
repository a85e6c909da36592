/*
 * Adds nothing to AbstractEnergyType and inherits its selection colours and first-item margin
 * unchanged.
 */
using Microsoft.Maui.Graphics;

namespace MelteZo.Ux;

public class AbstractChargingType : AbstractEnergyType
{
}
