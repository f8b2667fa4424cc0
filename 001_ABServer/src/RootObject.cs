/*
 * Holds a list of Product items in products; the empty constructor leaves it null.
 */
using System.Collections.Generic;
using ABGeneral;
using System.Windows.Forms;

using DatabaseType = ABGeneral.DatabaseType;

namespace ABServer
{
    public class RootObject
	{
	    public List<Product> products { get; set; }

	    public RootObject()
	    {
	       
	    }
	}
}
