/*
 * Adds nothing to AbstractEnergyType and reuses its selection colours and margin.
 */
using Autofac;
using MelteZo.Extension;
using Microsoft.Maui.Graphics;

namespace MelteZo.Ux;

public class AbstractFuelType : AbstractEnergyType
{
}
