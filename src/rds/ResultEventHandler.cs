/*
 * Declares the callback signature taking a sender object and ResultEventArgs.
 */
using System.Runtime.CompilerServices;

namespace rds
{
    public delegate void ResultEventHandler(object sender,ResultEventArgs e);
}
