namespace NewtonWrapper { }
