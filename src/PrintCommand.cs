namespace milaZa {
    // 영수증 프린터(ESC/POS) 명령어
    public class PrintCommand {
        public string InitializePrinter { get; } = "\u001B@";          // ESC @ : 기본 포맷으로 초기화
        public string AlignCenter { get; } = "\u001Ba\u0001";          // ESC a 1 : 가운데 정렬
        public string Cut { get; } = "\u001DVB\u0000";                 // GS V 66 0 : 용지 이송 후 절단

        /*
         * 출력 설정의 글자 크기(0 기본, 1 두배, 2 세배 ...)를 GS ! n 명령으로 변환
         * n의 상위 4비트는 가로 배율, 하위 4비트는 세로 배율
         */
        public string ConvertFontSize(int fontSize) {
            return "\u001D!" + (char)(fontSize * 0x11);
        }
    }
}
