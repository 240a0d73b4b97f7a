// Stand-in for Rewired's controller template interfaces (the input asset cannot be had here): only the copied
// IFlightPedalsTemplate names them.
namespace Rewired;

public interface IControllerTemplate
{
}

public interface IControllerTemplateAxis
{
}
