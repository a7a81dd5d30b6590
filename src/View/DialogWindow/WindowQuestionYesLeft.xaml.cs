using RalriNia.Model.Enums;
using System.Windows;
using System.Windows.Controls;

namespace RalriNia.View.DialogWindow
{
    /// <summary>
    /// Логика взаимодействия для WindowQuestionYesLeft.xaml
    /// </summary>
    public partial class WindowQuestionYesLeft : Window
    {
        /// <summary>
        /// No until Yes is pressed, so closing the window without a button answers No.
        /// </summary>
        public EnumAnswerToQuestion Answer { get; private set; } = EnumAnswerToQuestion.No;

        /// <summary>
        /// Yes sits on the left of No in this window's layout.
        /// </summary>
        public WindowQuestionYesLeft(string questionText)
        {
            InitializeComponent();
            btnQuestionText.Text = questionText;
        }

        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            this.Answer = EnumAnswerToQuestion.No;
            this.Close();
        }

        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            this.Answer = EnumAnswerToQuestion.Yes;
            this.Close();
        }
    }
}
