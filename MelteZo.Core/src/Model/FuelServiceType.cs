/*
 * Fuel service modes. Served is zero and is the default.
 */
namespace MelteZo.Model;

public enum FuelServiceType
{
	Served, Self
}
