namespace My {
    
    /// <summary>
    /// Класс MyApplication расширяет класс ApplicationBase в пространстве имен My и имеет место
    /// для общих API используемых для работы с безопасностью приложения, глобальными событиями
    /// работы приложения и сохранением переменных приложения.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("MyTemplate", "8.0.0.0")]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    internal class MyApplication : global::Microsoft.VisualBasic.ApplicationServices.ApplicationBase {
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public MyApplication() : 
                base() {
        }
    }
}
