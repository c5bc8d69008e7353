/*
 * Handler that receives the sender and a 64-bit session time value.
 */
using System;
namespace IxdaZo
{
    public delegate void SessionTimeEventHandler(Object sender, Int64 time);
}
