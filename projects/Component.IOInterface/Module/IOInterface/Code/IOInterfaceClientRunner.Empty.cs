namespace Module.IOInterface.Code {
    public partial class IOInterfaceClientRunner {

    }//end of class
}//end of namespace
