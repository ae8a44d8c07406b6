namespace Ode { }
