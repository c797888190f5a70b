/*
 * Task callbacks: a work function with no arguments, and a completion that takes the Task and an
 * Exception.
 */
namespace KiloWatt.Runtime.Support {
    public delegate void TaskFunction();
    public delegate void TaskComplete( Task task, System.Exception error );
}
