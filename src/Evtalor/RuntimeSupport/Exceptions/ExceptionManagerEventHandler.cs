namespace Evtalor.RuntimeSupport.Exceptions
{
    /// <summary>Represents the method that will handle the <see cref="ExceptionManager.ExceptionHandled"/> or another custom event in relation to the exception manager.</summary>
    public delegate void ExceptionManagerEventHandler(object sender, ExceptionManagerEventArgs e);
}
