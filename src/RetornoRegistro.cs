/*
 * A plain data holder with three settable string properties: mensaje_ok, accion and error.
 */
namespace Wigetta
{
	public class RetornoRegistro
	{
		public RetornoRegistro ()
		{
		}

		public string mensaje_ok { get; set; }

		public string accion { get; set; }

		public string error { get; set; }
	}
}
